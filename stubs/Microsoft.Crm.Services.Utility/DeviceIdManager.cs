// Stand-in for the Dynamics CRM SDK's DeviceIdManager helper, which registers this machine as a
// device with the Microsoft account (Windows Live) sign-in service and loads the stored device
// credentials. That sign-in service is not rebuilt: this hands back device credentials made from
// the machine's name, enough for MSCRMAuth's LiveId and online federation paths to run.
using System;
using System.ServiceModel.Description;

namespace Microsoft.Crm.Services.Utility
{
    public static class DeviceIdManager
    {
        public static ClientCredentials LoadOrRegisterDevice()
        {
            ClientCredentials credentials = new ClientCredentials();
            credentials.UserName.UserName = "11" + Environment.MachineName.ToLowerInvariant();
            credentials.UserName.Password = Environment.MachineName;
            return credentials;
        }
    }
}
