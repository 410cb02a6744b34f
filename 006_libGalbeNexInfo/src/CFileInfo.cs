using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;

namespace libGalbeNexInfo
{
    class CFileInfo
    {
        public CMachInfo.ReturnCode DeleteFile(string sPathFile)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_SUCCESS;

            try
            {
                // check authorised folder
                string sDataRoot = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                if (string.IsNullOrEmpty(sDataRoot))
                {
                    throw new Exception("ALLUSERSPROFILE environment variable not defined!");
                }
                string dataPath = sDataRoot + "\\Solvimex\\ZALVINIA";
                if (!sPathFile.StartsWith(dataPath, true, CultureInfo.InvariantCulture) || sPathFile.Contains(".."))
                {
                    throw new UnauthorizedAccessException("Invalid path specified!");
                }

                if (File.Exists(sPathFile))
                    File.Delete(sPathFile);
                else
                    retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            catch (FileNotFoundException)
            {
                retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            catch (UnauthorizedAccessException)
            {
                retCode = CMachInfo.ReturnCode.RC_ACCESS_DENIED;
            }
            catch (System.Exception) 
            {
                retCode = CMachInfo.ReturnCode.RC_FAILURE;
            }

            return retCode;
        }

        public CMachInfo.ReturnCode GetFileSize(ref long nSizeFile, string sFilePath)
        {
            nSizeFile = 0;
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_SUCCESS;
            try
            {
                FileInfo fInfo = new FileInfo(sFilePath);
                nSizeFile = fInfo.Length;
            }
            catch (FileNotFoundException)
            {
                retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            catch (UnauthorizedAccessException)
            {
                retCode = CMachInfo.ReturnCode.RC_ACCESS_DENIED;
            }
            catch (System.Exception ) 
            {
                retCode = CMachInfo.ReturnCode.RC_FAILURE;
            }

            return retCode;
        }

        public CMachInfo.ReturnCode GetFileDateTime(ref string sDateOut, string sFilePath)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_SUCCESS;
            DateTime dtLastAccess = DateTime.Now;
            try
            {
                if (File.Exists(sFilePath))
                {
                    dtLastAccess = File.GetLastWriteTimeUtc(sFilePath);
                }
                else
                {
                    retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
                }
            }
            catch (System.Exception ) 
            {
                retCode = CMachInfo.ReturnCode.RC_FAILURE;
            }
            sDateOut = dtLastAccess.ToString(CultureInfo.InvariantCulture);

            return retCode;
        }

        public CMachInfo.ReturnCode GetFileVersion(ref string sVerOut, string sFilePath)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_SUCCESS;
            try
            {
                FileVersionInfo fileVer = FileVersionInfo.GetVersionInfo(sFilePath);
                sVerOut = string.Format("{0}.{1}.{2}.{3}", fileVer.FileMajorPart, fileVer.FileMinorPart,
                                        fileVer.FileBuildPart, fileVer.FilePrivatePart);
            }
            catch (FileNotFoundException)
            {
                retCode = CMachInfo.ReturnCode.RC_RESOURCE_NOT_FOUND;
            }
            catch (System.Exception ) 
            {
                retCode = CMachInfo.ReturnCode.RC_FAILURE;
            }

            return retCode;
        }



        public CMachInfo.ReturnCode CreateFileAccessRight(string sFilePath, string sFileContent)
        {
            CMachInfo.ReturnCode retCode = CMachInfo.ReturnCode.RC_SUCCESS;
            try
            {
                IdentityReference currentuser = WindowsIdentity.GetCurrent().User;
                FileSystemAccessRule rulelocaluser = new FileSystemAccessRule(currentuser, FileSystemRights.FullControl,AccessControlType.Allow);
                IdentityReference everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                FileSystemAccessRule ruleeveryone = new FileSystemAccessRule(everyone, FileSystemRights.FullControl, AccessControlType.Allow);
                FileSecurity security = new FileSecurity();
                security.AddAccessRule(rulelocaluser);
                security.AddAccessRule(ruleeveryone);
                FileStream fileStream = new FileStream(sFilePath, FileMode.Create, System.Security.AccessControl.FileSystemRights.Write, FileShare.None, 8, FileOptions.None, security);
                byte[] title = new UTF8Encoding(true).GetBytes(sFileContent);
                fileStream.Write(title, 0, title.Length);
                fileStream.Close();

            }
            catch (Exception e)
            {
                retCode = CMachInfo.ReturnCode.RC_FAILURE;
               
                Console.WriteLine("Error:{0}", e.Message);
            }
            return retCode;

        }

    }
}
