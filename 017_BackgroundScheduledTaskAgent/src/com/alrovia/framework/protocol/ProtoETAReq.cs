/*
 * Defines a protobuf-net request message: a list of ProtoETAReqItem entries on field 1 and an
 * optional avoidSetting string on field 2.
 */
namespace com.alrovia.framework.protocol
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ProtoBuf;

    [ProtoContract(Name="ProtoETAReq")]
    public class ProtoETAReq : IExtensible
    {
        private IExtension extensionObject;
        /// <summary>
        /// Created once and given no setter, so the list is never null and deserialization adds
        /// items into it.
        /// </summary>
        private readonly List<ProtoETAReqItem> _etaReqItems = new List<ProtoETAReqItem>();
        private string _avoidSetting = "";

        [ProtoMember(1, Name="etaReqItems", DataFormat=DataFormat.Default)]
        public List<ProtoETAReqItem> etaReqItems
        {
            get
            {
                return this._etaReqItems;
            }
        }

        /// <summary>
        /// Optional with a "" default, so an empty value is not written.
        /// </summary>
        [ProtoMember(2, IsRequired=false, Name="avoidSetting", DataFormat=DataFormat.Default), DefaultValue("")]
        public string avoidSetting
        {
            get
            {
                return this._avoidSetting;
            }
            set
            {
                this._avoidSetting = value;
            }
        }

        /// <summary>
        /// Keeps fields this contract does not declare, so they survive a read and rewrite.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
