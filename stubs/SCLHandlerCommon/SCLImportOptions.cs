// Stand-in for the host's SCL handler library (assembly DRAVEVIO.PCM.SCLHandlerCommon): the import
// options REU610 builds through reflection for the SCL handler tool, with just the enum members and
// constructor that reflection asks for.
using System.IO;

namespace DRAVEVIO.PCM.SCLHandlerCommon
{
	public enum enumImportType { Update }
	public enum enumObjectTypeHandling { DontImportUnknown }
	public enum enumTechKeyDesignation { UseSCLNames }

	public class SCLImportOptions
	{
		public readonly enumImportType ImportType;
		public readonly enumTechKeyDesignation TechKeyDesignation;
		public readonly enumObjectTypeHandling ObjectTypeHandling;
		public readonly bool OnlyFileTreatment;

		public SCLImportOptions(enumImportType importType, enumTechKeyDesignation techKeyDesignationHandling, enumObjectTypeHandling objectTypeHandling, FileInfo logFile = null, bool verbose = false, bool onlyFileTreatment = false)
		{
			ImportType = importType;
			TechKeyDesignation = techKeyDesignationHandling;
			ObjectTypeHandling = objectTypeHandling;
			OnlyFileTreatment = onlyFileTreatment;
		}

		public override string ToString()
		{
			return ImportType + ", " + TechKeyDesignation + ", " + ObjectTypeHandling + (OnlyFileTreatment ? ", only file treatment" : "");
		}
	}
}
