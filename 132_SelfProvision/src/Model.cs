using System;
using RegistryRT;

namespace SelfProvision
{
    /// <summary>
    /// The subscription line that CallToSubscribe dials: its number and the name shown for it, as
    /// the operator provisioned them in the registry ("" when not provisioned).
    /// </summary>
    public class Model
    {
        private const string PROVISIONING_REG_PATH = @"Software\OEM\SelfProvision";

        public Model()
        {
            CRegistryRT registry = new CRegistryRT();
            PhoneNumber = registry.GetRegistryValue(PROVISIONING_REG_PATH, "PhoneNumber");
            DisplayName = registry.GetRegistryValue(PROVISIONING_REG_PATH, "DisplayName");
        }

        public string PhoneNumber { get; private set; }

        public string DisplayName { get; private set; }
    }
}
