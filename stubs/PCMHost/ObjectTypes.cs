// Stand-in for the host's object-type base library (DRAVEVIO.PCM.ObjectTypes): the base class that
// shows an object type's properties in the property grid with texts from its resources, and the
// language mapping broker interfaces.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using DRAVEVIO.PCM.PCMInterfaces;
using DRAVEVIO.PCM.PCMInterfaces.Data.ParameterDataServer;

namespace DRAVEVIO.PCM.ObjectTypes
{
	/// <summary>Lists the browsable public properties, each named by its resource text when there is one.</summary>
	public class GlobalizedObject
	{
		private ResourceManager resourceManager;

		public GlobalizedObject(ResourceManager resourceManager)
		{
			this.resourceManager = resourceManager;
		}

		public PropertyDescriptorCollection GetProperties()
		{
			PropertyDescriptorCollection result = new PropertyDescriptorCollection(null);
			foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this, new Attribute[] { BrowsableAttribute.Yes }))
				result.Add(new GlobalizedPropertyDescriptor(pd, resourceManager));
			return result;
		}

		private class GlobalizedPropertyDescriptor : PropertyDescriptor
		{
			private PropertyDescriptor inner;
			private ResourceManager resourceManager;

			public GlobalizedPropertyDescriptor(PropertyDescriptor inner, ResourceManager resourceManager) : base(inner)
			{
				this.inner = inner;
				this.resourceManager = resourceManager;
			}

			public override string DisplayName
			{
				get
				{
					string text = resourceManager == null ? null : resourceManager.GetString(inner.Name);
					return text ?? inner.DisplayName;
				}
			}

			public override Type ComponentType { get { return inner.ComponentType; } }
			public override bool IsReadOnly { get { return inner.IsReadOnly; } }
			public override Type PropertyType { get { return inner.PropertyType; } }
			public override bool CanResetValue(object component) { return inner.CanResetValue(component); }
			public override object GetValue(object component) { return inner.GetValue(component); }
			public override void ResetValue(object component) { inner.ResetValue(component); }
			public override void SetValue(object component, object value) { inner.SetValue(component, value); }
			public override bool ShouldSerializeValue(object component) { return inner.ShouldSerializeValue(component); }
		}
	}

	public interface IPCMLanguageMappingBroker
	{
		Hashtable GetParameterDescriptions(CultureInfo culture, string standard);
		Hashtable GetCommunicationEventDescriptions(CultureInfo culture, string standard);
		Hashtable GetEventListDescriptions(CultureInfo culture, string standard);
		Hashtable GetACTDescriptions(CultureInfo culture, string standard);
		Hashtable GetSignalMonitoringDescriptions(CultureInfo culture, string standard);
		Hashtable GetSMTDescriptions(CultureInfo culture, string standard);
		Hashtable GetGDEDescriptions(CultureInfo culture, string standard);
		ArrayList GetSupportedCultures();
	}

	public interface IPCMGetLanguageMappedParameterDataBroker
	{
		IParameterMenu GetLanguageMappedMenusForLNs(IPCMNavigatorStructureObject nso, out string paramResDir);
		IParameterTypeData[] GetLanguageMappedParametersForLNs(IPCMNavigatorStructureObject nso, out string paramResDir);
	}
}
