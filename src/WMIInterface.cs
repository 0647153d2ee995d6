namespace WMIInterface
{
	/// <summary>
	/// The callback that a client subscribes to the service's alert events; EventType tells which
	/// alert the hardware raised.
	/// </summary>
	public delegate void RemoteAlert(int EventType);

	/// <summary>
	/// The contract of the remoted ServiceRemoting object, as the desktop clients hold it.
	/// </summary>
	public interface WMIServiceRemotingInterface
	{
		bool ePowerLaunch();
		bool WMISetDeviceStatus(int iDeviceType, bool bEnabled);
		bool SetDeviceValue(int iDeviceType, uint ulValue);
		int GetProcessorVendor();
		bool SupportEIST();
		byte ReadPowerPlane(byte bPlaneIndex);
		bool WritePowerPlane(byte bPlaneIndex, byte bState);
		bool IsAlririoPlatform();
		bool WriteSBThrolle(uint uLevel);
		bool WriteC4OnC3(bool bEnabled);
		bool WMIGetDeviceExist(int iDeviceType);
		bool GraviSenseLaunch();
		bool HDDProtection(int bEnabled);
		bool ParkHDD();
		bool FinishFreeFallEvent();

		event RemoteAlert RemoteAlertEvent;
		event RemoteAlert GSensorRemoteAlertEvent;
	}
}
