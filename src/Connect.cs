using System;
using Microsoft.Win32;
using System.Windows.Forms;
using Extensibility;
using System.Runtime.InteropServices;
using EnvDTE;

namespace ZipStudio
{
	/// <summary>The object for implementing an Add-in.</summary>
	[GuidAttribute("F5109006-96D2-4561-8F96-CC929531FA18"), ProgIdAttribute("ZipStudio.Connect")]
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		const string cmdZipStudio = "ZipStudio.Connect.ZipStudio";

		// Add-in objects.
		private EnvDTE._DTE applicationObject;
		private EnvDTE.AddIn addInInstance;

		// Constructor.
		public Connect()
		{
			// Resets the load time each time the host creates this object.
			Addin.StartupTime = DateTime.Now;
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface.
		/// On UI setup the command is added to the Tools menu.</summary>
		public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
		{
			applicationObject = (EnvDTE._DTE)application;
			addInInstance = (EnvDTE.AddIn)addInInst;
			// Setup mode runs once when the add-in is first registered, so the command and menu
			// entry are created only then rather than on every load.
			if (connectMode == ext_ConnectMode.ext_cm_UISetup)
			{
				// An empty context list makes the command's state come from QueryStatus alone.
				object[] contextGUIDS = new object[] { };
				Commands CS = applicationObject.Commands;
				Microsoft.VisualStudio.CommandBars._CommandBars VCB = (Microsoft.VisualStudio.CommandBars._CommandBars)applicationObject.CommandBars;
				// AddNamedCommand throws when the command already exists, and the menu lookup can
				// fail; either leaves setup without error.
				try
				{
					Microsoft.VisualStudio.CommandBars.CommandBar VCBT = VCB["Tools"];
					// Registered as "ZipStudio"; the host prefixes the ProgId, which yields the
					// full name held in cmdZipStudio.
					Command ICT = CS.AddNamedCommand(addInInstance, "ZipStudio", "Add to Zip file..", "Adds selected items to Zip file", false, 100, ref contextGUIDS, (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled);
					// Places the command first on the Tools menu.
					ICT.AddControl(VCBT, 1);
				}
				catch (System.Exception)
				{
				}
			}
		}


		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface.
		/// Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref System.Array custom)
		{
		}


		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification 
		/// when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification 
		/// that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref System.Array custom)
		{
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification 
		/// that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref System.Array custom)
		{
		}

		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the 
		/// command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, EnvDTE.vsCommandStatusTextWanted neededText, ref EnvDTE.vsCommandStatus status, ref object commandText)
		{
			if (commandName == cmdZipStudio)
			{
				// Runs every time the host refreshes command state, walking the whole selection
				// each time, so large selections make this check costly.
				Addin A = new Addin(this.applicationObject);
				if (A.Available() == true)
				{
					status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
				}
				else
				{
					// Supported but not enabled leaves the menu entry visible but greyed out.
					status = vsCommandStatus.vsCommandStatusSupported;
				}
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is 
		///	invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		public void Exec(string commandName, EnvDTE.vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			handled = false;
			// Only the default execution option is handled; other options leave handled false so
			// the host can route the command elsewhere.
			if (executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				if (commandName == cmdZipStudio)
				{
					Addin A = new Addin(this.applicationObject);
					A.Execute();
					handled = true;
				}
			}
		}
	}
}
