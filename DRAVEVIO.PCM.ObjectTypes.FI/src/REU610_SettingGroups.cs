/*
 * Collects, for each IED, the parameters that select the active setting group, and maps each one
 * to the GUID of the function object that owns it. The table is kept per IED GUID in the shared
 * activeGroupsReturned field, and GetMenu fills it for every function it reads. When an IED has no
 * entry yet, GetActiveSettingGroupParameters finds every function below it and calls GetMenu on
 * each, only for this side effect. GetFunctionChilds and AddSettingGroupParameters walk their
 * trees recursively.
 */
using System;
using System.Collections;

using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;
using DRAVEVIO.PCM.Utility.Exceptions;
using DRAVEVIO.PCM.ObjectTypes;
using DRAVEVIO.PCM.ObjectTypes.FI.REU;

namespace DRAVEVIO.PCM.ObjectTypes.FI
{
	public partial class REU610
	{
		/// <summary>
		/// Gets the active setting group parameters collected for the given IED.
		/// Reads the menus of all function children if they were not collected yet.
		/// </summary>
		/// <param name="nso">The IED object.</param>
		/// <returns>The collected parameters, or null when none were found.</returns>
		public System.Collections.Hashtable GetActiveSettingGroupParameters(IPCMNavigatorStructureObject nso)
		{
			try
			{
				// Lazy fill. GetMenu stores entries under the GUID of each function's Device or
				// ElectronicUnit ancestor, so nso must be that ancestor for the lookup below to
				// find them. If no menu matched, the lookup returns null.
				if(!activeGroupsReturned.Contains(nso.GuidValue))
				{
					new PCMToolMessage("REU object: The SGHash was not initialized yet!! Have to do some XML reading ", Utility.Logging.Category.NoPersistance, "", nso.Caption);

					ArrayList functions = new ArrayList();
					functions.AddRange(GetFunctionChilds(nso));

					foreach(IPCMNavigatorStructureObject function in functions)
					{
						// The returned menu is discarded; only the setting group entries it
						// records are used.
						GetMenu(function);
					}
				}
			}
			catch(Exception e)
			{
				new PCMToolException(e);
			}

			return (Hashtable)activeGroupsReturned[nso.GuidValue];
		}

		/// <summary>
		/// Collects the function objects found below the given object.
		/// </summary>
		private ArrayList GetFunctionChilds(IPCMNavigatorStructureObject nso)
		{
			ArrayList functions = new ArrayList();

			// A function is added without visiting its children. Other nodes are searched depth
			// first, so functions come back in tree order.
			if((int)nso.Dso.DataStructureObjectType == (int)ObjectTypeENUM.FUNCTION)
			{
				functions.Add(nso);
			}
			else if(nso.GetAllNodesOnObject().Length > 0)
			{
				foreach(IPCMNavigatorStructureObject child in nso.GetAllNodesOnObject())
				{
					functions.AddRange(GetFunctionChilds(child));
				}
			}

			return functions;
		}

		/// <summary>
		/// Stores the setting group parameters of the menu tree for the IED.
		/// </summary>
		private void AddSettingGroupParameters(IParameterMenu paramMenu, IPCMNavigatorStructureObject nso, Guid iedNsoGUID)
		{
			// Only entries with a linked parameter count. A failure, such as a top entry named
			// Active group that has no parent, is swallowed, and the submenus are still walked
			// below.
			if(paramMenu.LinkedParameter != null)
			{
				try
				{
					if(paramMenu.Name == "Active group" && paramMenu.Parent.Name == "Control setting")
					{
						if(!activeGroupsReturned.ContainsKey(iedNsoGUID))
							activeGroupsReturned.Add(iedNsoGUID, new Hashtable());

						Hashtable groups = (Hashtable)activeGroupsReturned[iedNsoGUID];
						// The first function to register a linked parameter keeps it, and later
						// duplicates are ignored. The Group selection branch below does the same.
						if(!groups.ContainsKey(paramMenu.LinkedParameter))
							groups.Add(paramMenu.LinkedParameter, nso.GuidValue);
					}

					if(paramMenu.Name == "Group selection")
					{
						if(!activeGroupsReturned.ContainsKey(iedNsoGUID))
							activeGroupsReturned.Add(iedNsoGUID, new Hashtable());

						Hashtable groups = (Hashtable)activeGroupsReturned[iedNsoGUID];
						if(!groups.ContainsKey(paramMenu.LinkedParameter))
							groups.Add(paramMenu.LinkedParameter, nso.GuidValue);
					}
				}
				catch
				{}
			}

			if(paramMenu.Menus.Length > 0)
			{
				foreach(IParameterMenu subMenu in paramMenu.Menus)
				{
					AddSettingGroupParameters(subMenu, nso, iedNsoGUID);
				}
			}
		}
	}
}
