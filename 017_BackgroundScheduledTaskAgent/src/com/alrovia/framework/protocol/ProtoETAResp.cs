/*
 * Defines a protobuf-net ETA response: an int status on field 1, an errorMessage string on field 2
 * and a list of ProtoETAResult on field 3. Unknown fields are kept in an extension object.
 */
namespace com.alrovia.framework.protocol
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using ProtoBuf;

    [ProtoContract(Name="ProtoETAResp")]
    public class ProtoETAResp : IExtensible
    {
        private int _status;
        private IExtension extensionObject;
        private string _errorMessage = "";
        private readonly List<ProtoETAResult> _etaResults = new List<ProtoETAResult>();

        /// <summary>
        /// A status of 0 equals the default and is left off the wire, so an absent status and 0
        /// read back the same.
        /// </summary>
        [DefaultValue(0), ProtoMember(1, IsRequired=false, Name="status", DataFormat=DataFormat.TwosComplement)]
        public int status
        {
            get
            {
                return this._status;
            }
            set
            {
                this._status = value;
            }
        }

        [ProtoMember(2, IsRequired=false, Name="errorMessage", DataFormat=DataFormat.Default), DefaultValue("")]
        public string errorMessage
        {
            get
            {
                return this._errorMessage;
            }
            set
            {
                this._errorMessage = value;
            }
        }

        /// <summary>
        /// Get-only and created at construction, so the list is empty, not null, when no results
        /// arrive.
        /// </summary>
        [ProtoMember(3, Name="etaResults", DataFormat=DataFormat.Default)]
        public List<ProtoETAResult> etaResults
        {
            get
            {
                return this._etaResults;
            }
        }

        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        {
            return Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
        }
    }
}
