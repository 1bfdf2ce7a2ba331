/*
 * Checks the identity REU610 gives a project built in the PST structure: its name, description,
 * device type, a 16-pixel-wide icon, its property grid and the tools it opens.
 */
using DRAVEVIO.PCM.Data.EnumTypes;
using ExampleHost;
using Xunit;

namespace REU610.Tests
{
	public class IdentityTests
	{
		[Fact]
		public void IdentityAndPropertyGridComeFromTheResources()
		{
			Project p = new Project("PCM600", DataStructureType.PST, Program.FunctionID, Program.FunctionRevision);
			Assert.Equal("REU610", p.Reu.Name);
			Assert.Equal("Feeder protection relay REU 610", p.Reu.Description);
			Assert.Equal(DataStructureObjectType.Device, p.Reu.Type);
			Assert.Equal(16, p.Reu.Icon.Width);
			var props = p.Reu.GetProperties(p.Ied);
			Assert.Equal("Hardware", props["IEDType"].Category);
			// The display name differs from the property name IEDType, so a resource text has
			// replaced it.
			Assert.Equal("IED type", props["IEDType"].DisplayName);
			Assert.Equal(new[] { "PST", "DRHToolPCM600", "Signal Monitoring", "IedUmConfigurationTool" }, p.Reu.ObjectTools);
		}
	}
}
