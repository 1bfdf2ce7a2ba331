// Stand-in for the host program's plug-in interfaces (DRAVEVIO.PCM.PCMInterfaces and its
// sub-namespaces): what the kernel, the navigator and the host's tools offer an object type, and
// what an object type offers them. Only the members the plug-in and PST use or provide.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using DRAVEVIO.PCM.Data;
using DRAVEVIO.PCM.Data.EnumTypes;

namespace DRAVEVIO.PCM.PCMInterfaces
{
	public interface IPCMKernel
	{
		string ProductID { get; }
		bool DebugModeEnabled { get; }
		IPCMNavigator Navigator { get; }
		object GetToolDescriptorInstance(string toolName);
	}

	public interface IPCMNavigator
	{
		IPCMNavigatorStructure ActiveStructure { get; }
		IPCMNavigatorStructure[] GetStructures();
		IPCMNavigatorStructure GetStructure(DataStructureType type);
	}

	public interface IPCMNavigatorStructure
	{
		DataStructureType StructureType { get; }
		IPCMNavigatorStructureObject GetObject(IDataStructureObject dso);
		IPCMNavigatorStructureObject GetObject(Guid guid);
	}

	public interface IPCMNavigatorStructureObject
	{
		IPCMKernel Kernel { get; }
		IDataStructureObject Dso { get; }
		IPCMObjectType PCMObjectType { get; }
		DataStructureType StructureType { get; }
		Guid GuidValue { get; }
		string Caption { get; }
		IPCMNavigatorStructureObject GetParent();
		IPCMNavigatorStructureObject[] GetAllNodesOnObject();
	}

	public interface IPCMObjectType
	{
		void Initialize(IPCMKernel kernel);
		string Name { get; }
		string Caption { get; }
		string Description { get; }
		string Group { get; }
		Image Icon { get; }
		DataStructureObjectType Type { get; }
		string[] DataServers { get; }
		string[] ObjectTools { get; }
		PropertyDescriptorCollection GetProperties(IPCMNavigatorStructureObject nso);
		PCMVerbCollection GetVerbs(IPCMNavigatorStructureObject nso);
		DataStructureObjectType[] GetAcceptedParentsByType(DataStructureType dst);
		string[] GetAcceptedParentsByName(DataStructureType dst);
	}

	public interface IPCMStructureHooks
	{
		void ObjectCaptionChange(IPCMNavigatorStructureObject selectedNso, string currentCaption, string newCaption);
		void PropertyChange(string tableName, string propertyName, object oldPropertyValue, object newPropertyValue, IPCMNavigatorStructureObject selectedNso);
		void ObjectDelete(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject sentencedToDeathNso, HookPhase phase);
		void ObjectCreate(IPCMNavigatorStructureObject parentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
		void ObjectCopy(IPCMNavigatorStructureObject sourceNso, IPCMNavigatorStructureObject newParentNso, IPCMNavigatorStructureObject newNso, HookPhase phase);
		void ObjectMove(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);
		void ObjectInsert(IPCMNavigatorStructureObject toBeMovedNso, IPCMNavigatorStructureObject sourceParentNso, IPCMNavigatorStructureObject targetParentNso, HookPhase phase);
		void InitializePropertyAttributes(IDataStructureObject dso, IPCMObjectType objectType);
		bool AcceptChildDelete(IPCMNavigatorStructureObject nso);
		bool AcceptChildMove(IPCMNavigatorStructureObject nso);
		bool AcceptChildCaptionChange(IPCMNavigatorStructureObject nso);
		bool AcceptChildCopy(IPCMNavigatorStructureObject nso);
	}

	public class PCMVerbEventArgs : EventArgs
	{
		public readonly IPCMNavigatorStructureObject Nso;
		public PCMVerbEventArgs(IPCMNavigatorStructureObject nso) { Nso = nso; }
	}

	public delegate void PCMVerbEventHandler(object sender, PCMVerbEventArgs e);

	/// <summary>A command the host shows on an object's context menu.</summary>
	public class PCMVerb
	{
		public string Caption;
		public bool Visible = true;
		public event PCMVerbEventHandler Click;
		public PCMVerb(string caption) { Caption = caption; }

		/// <summary>What the host does when the user picks the verb.</summary>
		public void PerformClick(IPCMNavigatorStructureObject nso)
		{
			if (Click != null)
				Click(this, new PCMVerbEventArgs(nso));
		}
	}

	public class PCMVerbCollection : CollectionBase
	{
		public void Add(PCMVerb verb) { List.Add(verb); }
		public void Remove(PCMVerb verb) { List.Remove(verb); }
		public PCMVerb this[int index] { get { return (PCMVerb)List[index]; } }
	}

	/// <summary>Marks a property whose content the host appends to that of other object types.</summary>
	[AttributeUsage(AttributeTargets.Property)]
	public class PCMPropertyAppendContentAttribute : Attribute
	{
		public readonly bool Append;
		public PCMPropertyAppendContentAttribute(bool append) { Append = append; }
	}

	/// <summary>The host's user management tool ("UMS").</summary>
	public interface IPCMUserManagement
	{
		CultureInfo GetCurrentCulture();
	}

	/// <summary>The host's SCL import tool ("SCLImport").</summary>
	public interface ISCLImport
	{
		void Import(string sclFileName, string iedName, IPCMNavigatorStructureObject nso);
	}

	/// <summary>The host's SCL handler tool ("SCLHandler").</summary>
	public interface IPCMSCLHandler
	{
		void ImportSCL(IPCMNavigatorStructureObject nso, string sclFileName);
		void ExportSCL(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMObjectAccess
	{
		Data.ParameterDataServer.IParameterTypeData[] GetParametersForLNs(IPCMNavigatorStructureObject nso, out string paramResDir);
		Data.ParameterDataServer.IParameterMenu GetMenusForLNs(IPCMNavigatorStructureObject nso, out string paramResDir);
	}

	public interface IPCMParameterForCommunicationBroker
	{
		Hashtable GetActiveSettingGroupParameters(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMMenuForCommunicationBroker
	{
		Data.ParameterDataServer.IParameterMenu GetMenu(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools
{
	public class PCMDocumentVerb
	{
		public readonly string Caption;
		public readonly string Path;
		public PCMDocumentVerb(string caption, string path) { Caption = caption; Path = path; }
	}

	public class PCMDocumentVerbCollection : CollectionBase
	{
		public void Add(PCMDocumentVerb verb) { List.Add(verb); }
		public PCMDocumentVerb this[int index] { get { return (PCMDocumentVerb)List[index]; } }
	}

	public interface IPCMDocumentViewer
	{
		PCMDocumentVerbCollection GetDocumentVerbs(IPCMNavigatorStructureObject nso);
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.PST
{
	public interface IPCMParameterDispatcher { }
	public interface IPCMParameterDispatcherBroker { IPCMParameterDispatcher GetParameterDispatcher(); }
	public enum IPCMParameterDispatcherInterfaceVersion { InterfaceVersion1, InterfaceVersion2 }
	public interface IPCMParameterDispatcherInterfaceVersionBroker { IPCMParameterDispatcherInterfaceVersion GetSelectedIPCMParameterDispatcherInterfaceVersion(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.DRInterfaces
{
	public interface IPCMDRDispatcher { }
	public interface IPCMDRDispatcherBroker { IPCMDRDispatcher GetDRDispatcher(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.MonitoringInterfaces
{
	public interface IPCMSignalMonitoringDispatcher { }
	public interface IPCMSignalMonitoringDispatcherBroker { IPCMSignalMonitoringDispatcher GetSignalMonitoringDispatcher(); }
}

namespace DRAVEVIO.PCM.PCMInterfaces.Tools.IEDUM
{
	public interface IIEDUMDispatcher { }
	public interface IIEDUMTypeDataBroker { }
	public interface IIEDUMDispatcherBroker
	{
		IIEDUMDispatcher GetIEDUMDispatcher();
		IIEDUMTypeDataBroker GetIEDUMTypeDataBroker();
	}
}

namespace DRAVEVIO.PCM.PCMInterfaces.Communication
{
	public enum FileTransferType { None, DisturbanceRecording }
	public enum ParameterAccessType { None, Settings, SettingsAndMeasured }

	/// <summary>A protocol an IED type speaks, as the communication tools see it.</summary>
	public class PCMProtocolDefinition
	{
		public readonly string Name;
		public readonly int Priority;
		public readonly string Version;
		public readonly FileTransferType FileTransfer;
		public readonly ParameterAccessType ParameterAccess;

		public PCMProtocolDefinition(string name, int priority, string version, FileTransferType fileTransfer, ParameterAccessType parameterAccess)
		{
			Name = name;
			Priority = priority;
			Version = version;
			FileTransfer = fileTransfer;
			ParameterAccess = parameterAccess;
		}
	}

	public interface IPCMCommunicationMode
	{
		PCMProtocolDefinition[] SupportedProtocols { get; }
	}
}
