/*
 * Wraps a native gp_Ax1 axis, a location point plus a direction, reached through P/Invoke into
 * NativeMethods.Library. The constructor allocates the native object and this instance owns it
 * until Dispose frees it; every getter and setter hands the stored pointer straight to a native
 * call. Coordinates cross the boundary as double arrays in X, Y, Z order, which is how getLocation
 * and getDirection build them.
 */
using System;
using System.Runtime.InteropServices;

namespace DataExchangeFacade
{
    public partial class AxisDirection : IDisposable
    {
        /// <summary>
        /// Owned native axis; release sets it to null, so no other method may be called after
        /// Dispose.
        /// </summary>
        private unsafe gp_Ax1* mAxis;

        /// <summary>
        /// An axis through the origin along Z.
        /// </summary>
        public unsafe AxisDirection()
        {
            mAxis = gp_Ax1_New();
        }

        public unsafe void setLocation(double[] pos)
        {
            gp_Ax1_SetLocation(mAxis, pos);
        }

        public unsafe void setDirection(double[] dir)
        {
            gp_Ax1_SetDirection(mAxis, dir);
        }

        /// <summary>
        /// Moves the location d along the direction.
        /// </summary>
        public unsafe void offset(double d)
        {
            // The shift uses the direction held at call time, so call setDirection first if the
            // move should follow a new direction.
            gp_Ax1_Translate(mAxis, d);
        }

        [DllImport(NativeMethods.Library)]
        private static extern unsafe gp_Ax1* gp_Ax1_New();

        [DllImport(NativeMethods.Library)]
        private static extern unsafe void gp_Ax1_Dispose(gp_Ax1* axis);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe gp_Pnt* gp_Ax1_Location(gp_Ax1* axis);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe gp_Dir* gp_Ax1_Direction(gp_Ax1* axis);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe void gp_Ax1_SetLocation(gp_Ax1* axis, double[] pos);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe void gp_Ax1_SetDirection(gp_Ax1* axis, double[] dir);

        [DllImport(NativeMethods.Library)]
        private static extern unsafe void gp_Ax1_Translate(gp_Ax1* axis, double d);

        private void destroy()
        {
            release();
        }

        private unsafe void release()
        {
            gp_Ax1_Dispose(mAxis);
            mAxis = null;
        }

        /// <summary>
        /// Both branches end in release, because destroy only forwards to it, so the disposing flag
        /// does not change what is freed.
        /// </summary>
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

        public unsafe double[] getLocation()
        {
            double[] pos = new double[3];
            
            // The location accessor is called once per coordinate; all three calls read the same
            // native point, so the values are consistent as long as nothing changes the axis in
            // between.
            pos[0] = gp_Ax1_Location(mAxis)->X();
            pos[1] = gp_Ax1_Location(mAxis)->Y();
            pos[2] = gp_Ax1_Location(mAxis)->Z();

            return pos;
        }

        public unsafe double[] getDirection()
        {
            double[] dir = new double[3];

            dir[0] = gp_Ax1_Direction(mAxis)->X();
            dir[1] = gp_Ax1_Direction(mAxis)->Y();
            dir[2] = gp_Ax1_Direction(mAxis)->Z();

            return dir;
        }

        /// <summary>
        /// Returns the raw pointer without handing over ownership; it becomes invalid once this
        /// object is disposed.
        /// </summary>
        public unsafe gp_Ax1* getAxis()
        {
            return mAxis;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
