// Stand-in for the native WMI object, which reaches the notebook's BIOS through Windows' WMI: a
// device that these machines lack. It keeps the hardware's state in its own fields instead.
using System.Runtime.InteropServices;

/// <summary>
/// Stand-in for the native BIOS WMI object. A write or a set stores what it is given and returns
/// true, and the matching read returns what was stored; the values that nothing writes come from
/// the notebook profile that Create sets.
/// </summary>
public unsafe struct WMI
{
	/// <summary>Valid-device bits: 0x01 thermal management, 0x10 fan control.</summary>
	public ushort pwDeviceValid;
	public int m_iStatus;
	public int m_iVendor;
	public bool m_bSupportEIST;
	public bool m_bAlririoPlatform;

	public int m_iDeviceType;
	public bool m_bDeviceEnabled;
	public int m_iValueDeviceType;
	public uint m_ulDeviceValue;
	public fixed byte m_PowerPlane[256];
	public uint m_uSBThrottle;
	public bool m_bC4OnC3;
	public int m_iHDDProtection;

	//-------------------------------------------------------------------------------

	/// <summary>
	/// Allocates the object in zeroed unmanaged memory and sets one notebook's profile: ready
	/// status, processor vendor 1 with EIST, thermal management and fan control present.
	/// </summary>
	public static WMI* Create()
	{
		WMI* pWMI = (WMI*)Marshal.AllocHGlobal(sizeof(WMI));
		*pWMI = default(WMI);

		pWMI->pwDeviceValid = 0x11;
		pWMI->m_iVendor = 1;
		pWMI->m_bSupportEIST = true;

		return pWMI;
	}

	//-------------------------------------------------------------------------------

	public int eStatus(int iQuery)
	{
		return m_iStatus;
	}

	public int ePowerExit()
	{
		return 0;
	}

	//-------------------------------------------------------------------------------

	public bool eSetDeviceStatus(int iDeviceType, bool bEnabled)
	{
		m_iDeviceType = iDeviceType;
		m_bDeviceEnabled = bEnabled;
		return true;
	}

	public bool eSetDeviceValue(int iDeviceType, uint ulValue)
	{
		m_iValueDeviceType = iDeviceType;
		m_ulDeviceValue = ulValue;
		return true;
	}

	//-------------------------------------------------------------------------------

	public int eQueryVendor()
	{
		return m_iVendor;
	}

	public bool eSupportEIST()
	{
		return m_bSupportEIST;
	}

	public bool eIsAlririoPlatform()
	{
		return m_bAlririoPlatform;
	}

	//-------------------------------------------------------------------------------

	public bool eReadPowerPlane(byte bPlaneIndex, ref byte bState)
	{
		bState = m_PowerPlane[bPlaneIndex];
		return true;
	}

	public bool eWritePowerPlane(byte bPlaneIndex, byte bState)
	{
		m_PowerPlane[bPlaneIndex] = bState;
		return true;
	}

	//-------------------------------------------------------------------------------

	public bool eWriteSBThrottle(uint uLevel)
	{
		m_uSBThrottle = uLevel;
		return true;
	}

	public bool eWriteC4OnC3(bool bEnabled)
	{
		m_bC4OnC3 = bEnabled;
		return true;
	}

	//-------------------------------------------------------------------------------

	public int GraviSenseLaunch()
	{
		return 0;
	}

	public bool HDDProtection(int bEnabled)
	{
		m_iHDDProtection = bEnabled;
		return true;
	}

	public bool ParkHDD()
	{
		return true;
	}

	public bool FinishFreeFallEvent()
	{
		return true;
	}
}
