// Stand-in for the host's project data server (DRAVEVIO.PCM.ProjectDataServer): it keeps, per
// object, the parameters that the object type's type data describe, with their current values and
// the values edited by the user but not yet written to the device.
using System;
using System.Collections;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ProjectDataServer
{
	public class ParameterDataServer : IParameterDataServer
	{
		private Hashtable parameters = new Hashtable();

		/// <summary>
		/// Adds an object's parameters from its type data, in their order, each starting at its
		/// default value; the type data learns its parameter and so reads its conditions against
		/// the parameters added before it.
		/// </summary>
		public void Load(IPCMNavigatorStructureObject nso, IParameterTypeData[] typeData)
		{
			foreach (IParameterTypeData data in typeData)
			{
				Parameter p = new Parameter(this, nso, data);
				parameters[Key(nso, data.NativeName)] = p;
				data.Parameter = p;
				p.SetValue(data.DefaultValue);
			}
		}

		private static string Key(IPCMNavigatorStructureObject nso, string name)
		{
			return nso.GuidValue + "/" + name;
		}

		public IParameter GetParameter(IPCMNavigatorStructureObject nso, string nativeName)
		{
			IParameter p = (IParameter)parameters[Key(nso, nativeName)];
			if (p == null)
				throw new ArgumentException("No parameter " + nativeName + " on " + nso.Caption);
			return p;
		}

		public IEditedParameter GetEditedParameter(IPCMNavigatorStructureObject nso, string nativeName)
		{
			return (IEditedParameter)GetParameter(nso, nativeName);
		}

		/// <summary>Sets the value the user edited.</summary>
		public void SetValue(IPCMNavigatorStructureObject nso, string nativeName, object value)
		{
			((Parameter)GetParameter(nso, nativeName)).SetValue(value);
		}

		private class Parameter : IEditedParameter
		{
			private ParameterDataServer server;
			private IPCMNavigatorStructureObject owner;
			private IParameterTypeData typeData;
			private object value;
			public event ParameterEventHandler parameterChanged;
			public event EditedParameterEventHandler editedParameterChanged;

			public Parameter(ParameterDataServer server, IPCMNavigatorStructureObject owner, IParameterTypeData typeData)
			{
				this.server = server;
				this.owner = owner;
				this.typeData = typeData;
			}

			public IPCMNavigatorStructureObject Owner { get { return owner; } }
			public IParameterDataServer ParameterDataServer { get { return server; } }
			public IParameterTypeData TypeData { get { return typeData; } }
			public object GetValue() { return value; }

			public void SetValue(object newValue)
			{
				object old = value;
				value = newValue;
				if (parameterChanged != null)
					parameterChanged(typeData.NativeName, owner, old, newValue, Environment.UserName, Environment.MachineName);
				if (editedParameterChanged != null)
					editedParameterChanged(typeData.NativeName, owner, old, newValue, Environment.UserName, Environment.MachineName);
			}
		}
	}
}
