using System;
using System.Collections;
using System.Runtime.Remoting;
using System.ComponentModel;
using System.Runtime.Serialization.Formatters;
using System.Security.Principal;

using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;

using System.ServiceProcess;
using System.Configuration.Install;

using WMIInterface;


#region Declare Delegate

public delegate void WMIClassEventIssue(int EventType);

#endregion

#region Define Service Remoting

namespace WMIService
{
	/// <summary>
	/// Hosts the remoted ServiceRemoting object as the Windows service named GraviSenseWMIService.
	/// </summary>
	public class WMIServiceWinService : System.ServiceProcess.ServiceBase
	{
		/// <summary>
		/// This object is the instance that will be remoted
		/// </summary>
		public ServiceRemoting myRemote;
		protected IpcChannel m_IpcChan;

		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components=null;

		public WMIServiceWinService()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// Create the service record, so the SCM can find us.
			IntPtr notUsed;
			// Reading ServiceHandle makes the base class obtain the service record handle; the
			// value itself is discarded.
			notUsed = ServiceHandle;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The main entry point for the process.
		/// </summary>
		static void Main()
		{
			ServiceBase.Run(new WMIServiceWinService());
		}

		/// <summary>
		/// Start this service: publish myRemote on an IPC channel named after the service.
		/// </summary>
		protected override void OnStart(string[] args)
		{
			// Clients hand their callbacks to the alert events, which a lower filter level refuses.
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;

			// The service runs under the system account; desktop users' clients must reach it.
			Hashtable props = new Hashtable();
			props["portName"] = ServiceName;
			props["authorizedGroup"] = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).Value;

			m_IpcChan = new IpcChannel(props, null, provider);
			ChannelServices.RegisterChannel(m_IpcChan, false);

			myRemote = new ServiceRemoting();
			RemotingServices.Marshal(myRemote, "ServiceRemoting");
		}

		/// <summary>
		/// Stop this service.
		/// </summary>
		protected override void OnStop()
		{
			// Stop listening for incoming channel requests.

			if(m_IpcChan!=null)
				ChannelServices.UnregisterChannel(m_IpcChan);
		}

		#region Service Controller Generate Code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.CanPauseAndContinue = true;
			this.ServiceName = "GraviSenseWMIService";        
		}
		#endregion
	}
}
#endregion
