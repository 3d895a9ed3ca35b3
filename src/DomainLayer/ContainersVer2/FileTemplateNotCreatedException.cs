using System;
using System.Runtime.Serialization;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
	/// <summary>
	/// Выбрасывается если файл шаблона логических объектов не был найден или прочитан
	/// </summary>
	[Serializable]
	public class FileTemplateNotCreatedException: Exception
	{
	    /// <summary>
	    /// Uses the default Exception message; no text is supplied.
	    /// </summary>
	    public FileTemplateNotCreatedException()
	    {
	    }

	    protected FileTemplateNotCreatedException(SerializationInfo info, StreamingContext context)
		    : base(info, context)
	    {
	    }
    }
}
