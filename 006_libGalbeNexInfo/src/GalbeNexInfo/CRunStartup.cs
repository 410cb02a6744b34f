namespace GalbeNexInfo
{
    public class CRunStartup
    {
        private const string c_sZALVINIATaskFolder = @"\SOLVIMEX";
        private const string c_sZALVINIATaskName = "Service Station";
    }
}
