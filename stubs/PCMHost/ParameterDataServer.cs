// Stand-in for the host's parameter data server interfaces (DRAVEVIO.PCM.PCMInterfaces.Data.
// ParameterDataServer): the type data a plug-in describes each parameter with, the menus, and the
// server that holds each object's parameters and edited values.
using System;
using DRAVEVIO.PCM.PCMInterfaces;

namespace DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer
{
	public enum ParameterType { STRING, NUMERIC, SINGLECHOICE, MULTICHOICE, DATETIME }
	public enum ParameterCategory { BASIC, ADVANCED, EXPERT }
	public enum IEDAccess { INVISIBLE, READ, WRITE, READWRITE }
	public enum PresentationFormat { NOTDEFINED, PRIMARY, SECONDARY, PERCENT }
	public enum ParameterFunction { Setting, IOData, Recorded }
	public enum ParameterTypeDataInterfaceVersion { InterfaceVersion1, InterfaceVersion2 }

	/// <summary>Who may see and change a parameter at one user category.</summary>
	public class ParameterAccess
	{
		public readonly ParameterCategory Category;
		public readonly IEDAccess Access;
		public readonly bool Hot;
		public ParameterAccess(ParameterCategory category, IEDAccess access, bool hot)
		{
			Category = category;
			Access = access;
			Hot = hot;
		}
	}

	/// <summary>One value choice: its text and its value.</summary>
	public class ListElement
	{
		public readonly string Description;
		public readonly long Value;
		public ListElement(string description, long value)
		{
			Description = description;
			Value = value;
		}
	}

	public delegate void TypeDataEventHandler(IParameterTypeData typeData, string changeCausedBy);
	public delegate void ParameterEventHandler(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName);
	public delegate void EditedParameterEventHandler(string nativeName, IPCMNavigatorStructureObject nso, object oldValue, object newValue, string userName, string machineName);

	public interface IParameterTypeData
	{
		event TypeDataEventHandler typeDataChanged;
		IParameter Parameter { get; set; }
		string NativeName { get; }
		string IEC61850Name { get; }
		string Caption { get; }
		string Description { get; }
		object DefaultValue { get; }
		ParameterType Type { get; }
		string Unit { get; }
		ParameterAccess[] Access { get; }
		string Format { get; }
		double MinimumValue { get; }
		double MaximumValue { get; }
		PresentationFormat NativeReperesentation { get; }
		string OnlineHelpReference { get; }
		double Step { get; }
		bool PassWordProtected { get; }
		ListElement[] ValueChoice { get; }
		string OwnerSettingGroup { get; }
		string SpaAddress { get; }
	}

	public interface IParameterTypeData_v11
	{
		ParameterFunction Category { get; }
	}

	public interface IParameter
	{
		event ParameterEventHandler parameterChanged;
		IPCMNavigatorStructureObject Owner { get; }
		IParameterDataServer ParameterDataServer { get; }
		IParameterTypeData TypeData { get; }
		object GetValue();
	}

	public interface IEditedParameter : IParameter
	{
		event EditedParameterEventHandler editedParameterChanged;
	}

	public interface IParameterDataServer
	{
		IParameter GetParameter(IPCMNavigatorStructureObject nso, string nativeName);
		IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string nativeName);
	}

	public interface IParameterMenu
	{
		string Name { get; }
		IParameterMenu Parent { get; }
		IParameterMenu[] Menus { get; }
		string LinkedParameter { get; }
	}

	public interface IPCMParameterTypeDataBroker
	{
		IParameterTypeData[] GetParameters(IPCMNavigatorStructureObject nso);
	}

	public interface IPCMParameterTypeDataInterfaceVersionBroker
	{
		ParameterTypeDataInterfaceVersion GetSelectedInterfaceVersion(IPCMNavigatorStructureObject nso);
	}
}
