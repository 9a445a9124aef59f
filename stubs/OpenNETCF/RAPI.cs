// STAND-IN for OpenNETCF.Desktop.Communication.RAPI, the desktop link to a Windows CE device that
// only the facade's unused private saveDevice_Old calls. No such device exists here: none is ever
// present or connected, and the calls that need one refuse.
using System;

namespace OpenNETCF.Desktop.Communication
{
    public class RAPI
    {
        public bool DevicePresent => false;
        public bool Connected => false;
        public void Connect() => throw new InvalidOperationException("No Windows CE device is present.");
        public void CopyFileToDevice(string localFile, string remoteFile, bool overwrite) => Connect();
    }
}
