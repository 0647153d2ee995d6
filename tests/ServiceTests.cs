/*
 * Tests check the service's remoting object in two ways: through an IPC client proxy, including
 * its alert callbacks, and directly on the service's myRemote by setting fields behind its m_WMI
 * pointer. xUnit builds the StartedService fixture once and shares it among all tests in
 * ServiceTests, so they all act on the same started service.
 */
using System;
using System.Threading;
using WMIInterface;
using Xunit;

namespace WMIService.Tests
{
	/// <summary>
	/// Starts the service once, as its host does, before any test constructs a ServiceRemoting: the
	/// static alert methods read only the first one in the process, the service's myRemote.
	/// </summary>
	public class StartedService : WMIServiceWinService
	{
		public StartedService()
		{
			// Starts the service with no start arguments.
			OnStart(null);
		}

		public void StopService()
		{
			OnStop();
		}
	}

	//-------------------------------------------------------------------------------

	public class AlertSink : MarshalByRefObject
	{
		public int m_iEventType;
		/// <summary>
		/// Starts unsignalled and stays set once an alert arrives, so a test can wait on it from
		/// another thread.
		/// </summary>
		public ManualResetEvent m_Received = new ManualResetEvent(false);

		public void OnAlert(int EventType)
		{
			m_iEventType = EventType;
			// The value is stored before Set, so a waiter woken by it reads the new event type.
			m_Received.Set();
		}
	}

	//-------------------------------------------------------------------------------

	public unsafe class ServiceTests : IClassFixture<StartedService>
	{
		private StartedService m_Service;

		public ServiceTests(StartedService service)
		{
			m_Service = service;
		}

		[Fact]
		public void ClientCallsAndReceivesAlertsOverIpcUntilStop()
		{
			// The proxy is built locally; the first remote call, SupportEIST, is what actually
			// reaches the service.
			WMIServiceRemotingInterface remote = (WMIServiceRemotingInterface)Activator.GetObject(
				typeof(WMIServiceRemotingInterface), "ipc://GraviSenseWMIService/ServiceRemoting");
			Assert.True(remote.SupportEIST());

			AlertSink alertSink = new AlertSink(), gSensorSink = new AlertSink();
			// AlertSink derives from MarshalByRefObject, so the service calls back into this sink
			// by reference.
			remote.RemoteAlertEvent += alertSink.OnAlert;
			remote.GSensorRemoteAlertEvent += gSensorSink.OnAlert;
			ServiceRemoting.Alert(7);
			ServiceRemoting.GSensorAlert(9);

			// WaitOne returns false if no alert arrives within 10 seconds.
			Assert.True(alertSink.m_Received.WaitOne(10000));
			Assert.True(gSensorSink.m_Received.WaitOne(10000));
			Assert.Equal(7, alertSink.m_iEventType);
			Assert.Equal(9, gSensorSink.m_iEventType);

			m_Service.StopService();
			// Once the service is stopped, calls through the proxy are expected to throw.
			Assert.ThrowsAny<Exception>(() => remote.SupportEIST());
		}

		[Fact]
		public void DeviceExistsByItsValidBits()
		{
			ServiceRemoting remoting = m_Service.myRemote;

			// The assertions fix the expected mapping: 0x04 counts for device 1 and 0x10 for
			// device 5, but 0x07 does not count for device 5 and 0xFF does not count for device 2.
			remoting.m_WMI->pwDeviceValid = 0x04;
			Assert.True(remoting.WMIGetDeviceExist(1));
			remoting.m_WMI->pwDeviceValid = 0x07;
			Assert.False(remoting.WMIGetDeviceExist(5));
			remoting.m_WMI->pwDeviceValid = 0x10;
			Assert.True(remoting.WMIGetDeviceExist(5));
			Assert.False(remoting.WMIGetDeviceExist(1));
			remoting.m_WMI->pwDeviceValid = 0xFF;
			Assert.False(remoting.WMIGetDeviceExist(2));
		}

		[Fact]
		public void PowerLaunchSucceedsOnlyOnZeroStatus()
		{
			ServiceRemoting remoting = m_Service.myRemote;

			// Any nonzero status makes ePowerLaunch report failure.
			remoting.m_WMI->m_iStatus = 1;
			Assert.False(remoting.ePowerLaunch());
			remoting.m_WMI->m_iStatus = 0;
			Assert.True(remoting.ePowerLaunch());
		}

		[Fact]
		public void ReadPowerPlaneGivesWhatWasWritten()
		{
			ServiceRemoting remoting = m_Service.myRemote;

			Assert.True(remoting.WritePowerPlane(3, 0x5A));
			Assert.Equal(0x5A, remoting.ReadPowerPlane(3));
			// A plane that was never written reads back as 0.
			Assert.Equal(0, remoting.ReadPowerPlane(4));
		}
	}
}
