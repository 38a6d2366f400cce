// Stand-in for the host application's add-in framework: not the host itself, only what the add-in
// calls and what the host example needs to load it.
using System;
using System.Collections.Generic;

namespace Aveva.ApplicationFramework
{
    public interface IAddin
    {
        string Name { get; }

        string Description { get; }

        void Start(ServiceManager serviceManager);

        void Stop();
    }

    /// <summary>
    /// Hands an add-in the services that the host registered, by type.
    /// </summary>
    public class ServiceManager
    {
        private readonly Dictionary<Type, object> mServices = new Dictionary<Type, object>();

        public void AddService(Type type, object service)
        {
            mServices[type] = service;
        }

        /// <summary>
        /// Null where the host registered nothing under the type.
        /// </summary>
        public object GetService(Type type)
        {
            object service;
            return mServices.TryGetValue(type, out service) ? service : null;
        }
    }
}
