/*
 * Exception whose default message comes from the WritingExternalReferencesMoreOne resource; the
 * protected constructor restores it during serialization.
 */
using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	[Serializable]
	public class WritingExternalReferencesMoreOneException
		: Exception
	{
		public WritingExternalReferencesMoreOneException()
			: base(Properties.Resources.WritingExternalReferencesMoreOne)
		{
		}

		protected WritingExternalReferencesMoreOneException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{
		}

	}
}
