// Stand-ins for the host's sibling components that the plug-in creates by name: the configuration
// wizard form and broker interfaces (DRAVEVIO.PCM.PCMConfigurationWizard), the dispatchers of the
// disturbance recording, parameter, signal monitoring and IED user management tools, and the
// DotNetMagic control library's Status enum. The dispatchers only stand for the tools' connection
// to a device, which is not rebuilt here.
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.PCM.PCMInterfaces;

namespace Crownwood.DotNetMagic.Controls
{
	public enum Status { Default, True, False }
}



namespace DRAVEVIO.PCM.PCMConfigurationWizard
{
	/// <summary>The wizard pages an object type supplies.</summary>
	public interface IPCMConfigurationWizard
	{
	}

	public interface IPCMConfigurationWizardBroker
	{
		IPCMConfigurationWizard GetConfigurationWizard();
		void ImportConfigurationFromWizard(IPCMNavigatorStructureObject nso, string[] fbs, string mimicFilePath);
	}

	/// <summary>
	/// The host's configuration wizard for an object: Finish hands the chosen configuration back to
	/// the object type, which imports it. With AutoFinish set (a host without a user) it finishes
	/// as soon as it is shown.
	/// </summary>
	public class PCMConfigurationWizard : Form
	{
		public static bool AutoFinish = false;
		private IPCMNavigatorStructureObject nso;
		private Button finish = new Button();
		private Crownwood.DotNetMagic.Controls.Status enableNextButton;

		public PCMConfigurationWizard(IPCMNavigatorStructureObject nso)
		{
			this.nso = nso;
			Text = "Configuration wizard - " + nso.Caption;
			Label pages = new Label();
			pages.Dock = DockStyle.Top;
			IPCMConfigurationWizardBroker broker = nso.PCMObjectType as IPCMConfigurationWizardBroker;
			pages.Text = broker == null ? "" : broker.GetConfigurationWizard().GetType().Name;
			finish.Text = "Finish";
			finish.Dock = DockStyle.Bottom;
			finish.Click += new EventHandler(Finish_Click);
			Controls.Add(pages);
			Controls.Add(finish);
			Shown += delegate { if (AutoFinish) finish.PerformClick(); };
		}

		public Crownwood.DotNetMagic.Controls.Status EnableNextButton
		{
			get { return enableNextButton; }
			set
			{
				enableNextButton = value;
				finish.Enabled = value != Crownwood.DotNetMagic.Controls.Status.False;
			}
		}

		private void Finish_Click(object sender, EventArgs e)
		{
			IPCMConfigurationWizardBroker broker = nso.PCMObjectType as IPCMConfigurationWizardBroker;
			if (broker != null)
				broker.ImportConfigurationFromWizard(nso, new string[0], "");
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}

namespace DRAVEVIO.FI.ConfigurationWizardAvanti
{
	public class ConfigurationWizardAvanti : DRAVEVIO.PCM.PCMConfigurationWizard.IPCMConfigurationWizard
	{
	}
}

namespace DRAVEVIO.PCM.DRCON
{
	public class DRCommDispatcherASerie : DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces.IPCMDRDispatcher
	{
	}
}

namespace DRAVEVIO.FI.ParameterDispatcher
{
	public class ParameterDispatcher : DRAVEVIO.PCM.PCMInterfaces.Tools.PST.IPCMParameterDispatcher
	{
	}
}

namespace DRAVEVIO.FI.SignalMonitoringDispatcher
{
	public class SignalMonitoringDispatcher : DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces.IPCMSignalMonitoringDispatcher
	{
	}
}

namespace DRAVEVIO.FI.IEDUMDispathcerAvanti
{
	public class IEDUMDispatcher : DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMDispatcher
	{
	}

	public class IEDUMTypeDataBroker : DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM.IIEDUMTypeDataBroker
	{
	}
}
