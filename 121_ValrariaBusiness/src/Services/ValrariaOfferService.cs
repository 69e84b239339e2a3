/*
 * Grants an offer when the phone's reported manufacturer equals the enum member's name, with both
 * sides upper-cased invariantly so case is ignored.
 */
using System;
using Microsoft.Phone.Info;
using Valraria.Business.Contracts;
using Valraria.Entities;

namespace Valraria.Business.Services
{
    public class ValrariaOfferService : IValrariaOfferService
    {
        #region IValrariaOfferService Members

        public bool HasOffer(DeviceManufacturer manufacturer)
        {
            return DeviceStatus.DeviceManufacturer.ToUpperInvariant() == manufacturer.ToString().ToUpperInvariant();
        }

        #endregion
    }
}
