/*
 * Carries an FPGA update's status, percentage complete, error code and the XModem transfer's
 * status to event handlers, as public fields set in the constructor.
 */
using Ixmebex.Helpers;
using System;

namespace Ixmebex.Communication
{
    public class FPGAUpdateStatusEventArgs : EventArgs
    {
		public FPGAUpdateStatus Status;
		public double PercentageComplete;
		public int Error;
		public XModemStatusEventArgs xModemStatusEventArgs;

		public FPGAUpdateStatusEventArgs(FPGAUpdateStatus eStatus, double dPercentageComplete, Int32 nError, XModemStatusEventArgs xModemStatus)
		{
			Status = eStatus;
			PercentageComplete = dPercentageComplete;
			Error = nError;
			xModemStatusEventArgs = xModemStatus;
		}
	}
}
