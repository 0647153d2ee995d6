/*
 * Publishes hardware and power controls to remote clients, passing each call straight to a native
 * WMI structure and turning its results into simple values. Every constructed instance is added to
 * a static list, and the static alert methods broadcast only to the callbacks held by the first
 * instance in that list. Clients subscribe through two events, one for general alerts and one for
 * G-sensor alerts, and each alert is sent to every subscriber asynchronously. The lease is set so
 * the published object is not collected while clients hold no reference.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Lifetime;

using WMIInterface;

namespace WMIService
{
	public unsafe class ServiceRemoting : MarshalByRefObject, WMIServiceRemotingInterface
	{
		private const int DEVICE_THERMAL_MANAGEMENT = 1;
		private const int DEVICE_FAN_CONTROL = 5;

		/// <summary>
		/// Shared by all instances and never emptied here; Alert and GSensorAlert need at least one
		/// instance to have been constructed, because they read index 0.
		/// </summary>
		private static ArrayList WMIAlerts = null;
		private RemoteAlert m_RemoteAlert = null, m_GSensorRemoteAlert = null;

		public WMI*    m_WMI;
		public CSetupDI*	m_SetupDI;

		public void*	m_hGSensor;

		//-------------------------------------------------------------------------------

		public ServiceRemoting()
		{

			// m_WMI is an instance field, so this creates the native structure for each new
			// object.
			if ( m_WMI == null ) m_WMI = WMI.Create();

			if (WMIAlerts == null) WMIAlerts = new ArrayList();

			WMIAlerts.Add(this);


		}

		//-------------------------------------------------------------------------------

		public virtual bool ePowerLaunch()
		{
			// A nonzero status for index 1 fails the launch before ePowerExit is called; otherwise
			// only an ePowerExit result of 0 counts as success.
			if ( m_WMI->eStatus(1) != 0 ) return false;

			return ( m_WMI->ePowerExit() == 0 );
		}
		//-------------------------------------------------------------------------------
		public virtual bool WMISetDeviceStatus( int iDeviceType, bool bEnabled)
		{
			return m_WMI->eSetDeviceStatus( iDeviceType, bEnabled );
		}

		//-------------------------------------------------------------------------------
		public virtual bool SetDeviceValue(  int iDeviceType, uint ulValue) {
			return m_WMI->eSetDeviceValue(iDeviceType, ulValue);
		}

		public virtual int GetProcessorVendor() {
			return m_WMI->eQueryVendor();
		}
		//-------------------------------------------------------------------------------

		public virtual bool SupportEIST() 
		{
			return m_WMI->eSupportEIST();
		}
		//-------------------------------------------------------------------------------

		public virtual byte ReadPowerPlane(byte bPlaneIndex)
		{
			// Starts at 0, so 0 is returned if the native read leaves the value unwritten.
			byte temp = 0;
			m_WMI->eReadPowerPlane(bPlaneIndex, ref temp);

			return temp;
		}
		//-------------------------------------------------------------------------------

		public virtual bool WritePowerPlane(byte bPlaneIndex, byte bState)
		{
			return m_WMI->eWritePowerPlane(bPlaneIndex, bState);
		}


		public virtual bool IsAlririoPlatform() 
		{
			return m_WMI->eIsAlririoPlatform();
		}

		public virtual bool WriteSBThrolle(uint uLevel){
			return m_WMI->eWriteSBThrottle(uLevel);
		}


		public virtual bool WriteC4OnC3(bool bEnabled) {
			return m_WMI->eWriteC4OnC3(bEnabled);
		}

		public virtual bool WMIGetDeviceExist(int iDeviceType)
		{
			bool    blRet;

			switch ( iDeviceType )
			{
				case DEVICE_THERMAL_MANAGEMENT:
					// Thermal management counts as present if any of the low three bits is set;
					// for example, pwDeviceValid 0x12 gives 0x02, so both this case and the fan
					// case (0x10) report true.
					blRet = ( ( m_WMI->pwDeviceValid & 0x07) != 0 );
					break;
				case DEVICE_FAN_CONTROL:                
					blRet = ( ( m_WMI->pwDeviceValid & 0x10) != 0 );
					break;            
				// Device types other than 1 and 5 always report absent.
				default:
					blRet = false;
					break;
			}

			return blRet;

		}

		//-------------------------------------------------------------------------------

		public static void Alert(int EventType)
		{
			RemoteAlert alert = ((ServiceRemoting)WMIAlerts[0]).m_RemoteAlert;

			if (alert != null)
			{
				// Each subscriber is started separately with BeginInvoke, so the caller never
				// waits on a client, and EndInvoke is never called.
				IEnumerator invokeListEnum = alert.GetInvocationList().GetEnumerator();

				while (invokeListEnum.MoveNext())
					((RemoteAlert)invokeListEnum.Current).BeginInvoke(EventType, null, null);
			}
		}

		//-------------------------------------------------------------------------------

		public override object InitializeLifetimeService()
		{
			ILease lease = base.InitializeLifetimeService() as ILease;

			// A zero initial lease time makes the lease infinite; it can only be changed while the
			// lease is still in its initial state.
			if (lease.CurrentState == LeaseState.Initial)
				lease.InitialLeaseTime = TimeSpan.Zero;

			return lease;
		}

		//-------------------------------------------------------------------------------
		public virtual bool GraviSenseLaunch()
		{
			// Any non-negative native result counts as success.
			return (m_WMI->GraviSenseLaunch() >= 0);
		}

		//-------------------------------------------------------------------------------
		public virtual bool HDDProtection(int bEnabled)
		{
			return m_WMI->HDDProtection(bEnabled);
		}

		//-------------------------------------------------------------------------------

		public virtual bool ParkHDD()
		{
			return m_WMI->ParkHDD();
		}

		//-------------------------------------------------------------------------------

		public virtual bool FinishFreeFallEvent()
		{
			return m_WMI->FinishFreeFallEvent();
		}

		//-------------------------------------------------------------------------------
		public static void GSensorAlert(int EventType)
		{
			RemoteAlert alert = ((ServiceRemoting)WMIAlerts[0]).m_GSensorRemoteAlert;

			if (alert != null)
			{
				IEnumerator invokeListEnum = alert.GetInvocationList().GetEnumerator();

				while (invokeListEnum.MoveNext())
					((RemoteAlert)invokeListEnum.Current).BeginInvoke(EventType, null, null);
			}
		}

		//-------------------------------------------------------------------------------

		public virtual event RemoteAlert RemoteAlertEvent
		{
			// Synchronized locks on this instance, so concurrent subscriptions from several
			// clients cannot overwrite each other's combined delegate.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_RemoteAlert = (RemoteAlert)Delegate.Combine(m_RemoteAlert, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				// Removing a handler that was never added leaves the list unchanged.
				m_RemoteAlert = (RemoteAlert)Delegate.Remove(m_RemoteAlert, value);
			}
		}

		public virtual event RemoteAlert GSensorRemoteAlertEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_GSensorRemoteAlert = (RemoteAlert)Delegate.Combine(m_GSensorRemoteAlert, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_GSensorRemoteAlert = (RemoteAlert)Delegate.Remove(m_GSensorRemoteAlert, value);
			}
		}
	}
}
