/*
 * Provides one shared macro document with Guid.Empty identifiers, an empty name and no nodes,
 * reached through Instance since the constructor is private. GetObjectData writes no fields and
 * sets the serialized type to a nested helper whose GetRealObject returns that shared instance.
 */
using System;
using System.Collections.Generic;
using Nevron.Diagram;
using System.Runtime.Serialization;
using System.Security.Permissions;
using ProgramRelayFBD.DomainLayer.Interfaces;

namespace ProgramRelayFBD.DomainLayer
{
    [Serializable]
    public class RecursiveMacro : IMacroDocument
    {
        private readonly Guid _idLastUpdating;
        private static readonly IMacroDocument _instance = new RecursiveMacro();
        private readonly Guid _uniqueId;

        public Guid UniqueId
        {
            get { return _uniqueId; }
        }

        public string DocumentName
        {
            get { return string.Empty; }
        }

        public Guid IdLastUpdating
        {
            get { return _idLastUpdating; }
        }

        public IEnumerable<NDiagramElement> GetActiveLayerNodes()
        {
            // Contains only yield break, so each call returns an empty sequence.
            yield break;
        }

        /// <summary>
        /// Instance
        /// </summary>
        public static IMacroDocument Instance
        {
            get { return _instance; }
        }

        private RecursiveMacro()
        {
            // Both identifiers are Guid.Empty, so a comparison on UniqueId alone matches any other
            // document whose identifier is also empty.
            _uniqueId = Guid.Empty;
            _idLastUpdating = Guid.Empty;
        }

        [Serializable]
        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        internal sealed class SingletonSerializationHelper : IObjectReference
        {
            /// <summary>
            /// Returning the static field means an object resolved through this helper becomes the
            /// existing shared instance, not a new one.
            /// </summary>
            public object GetRealObject(StreamingContext context)
            {
                return _instance;
            }
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(typeof(SingletonSerializationHelper));
        }
    }
}
