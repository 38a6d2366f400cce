using System;

namespace DataExchangeFacade
{
    public partial class AxisDirection : IDisposable
    {
        /// <summary>
        /// Native axis owned by this object and freed on Dispose.
        /// </summary>
        private unsafe gp_Ax1* mAxis;

        private void destroy()
        {
            release();
        }

        private unsafe void release()
        {
            gp_Ax1_Dispose(mAxis);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                destroy();
            }
            else
            {
                release();
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Reads the native location on every call and returns a new X, Y, Z array.
        /// </summary>
        public unsafe double[] getLocation()
        {
            double[] pos = null;
            pos = new double[3];
            
            pos[0] = gp_Ax1_Location(mAxis)->X();
            pos[1] = gp_Ax1_Location(mAxis)->Y();
            pos[2] = gp_Ax1_Location(mAxis)->Z();

            return pos;
        }

        public unsafe double[] getDirection()
        {
            double[] dir = null;
            dir = new double[3];

            dir[0] = gp_Ax1_Direction(mAxis)->X();
            dir[1] = gp_Ax1_Direction(mAxis)->Y();
            dir[2] = gp_Ax1_Direction(mAxis)->Z();

            return dir;
        }

        /// <summary>
        /// Returns the owned pointer itself. It must not be used after Dispose or freed by the
        /// caller.
        /// </summary>
        public unsafe gp_Ax1* getAxis()
        {
            gp_Ax1* axis = mAxis;
            return axis;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
