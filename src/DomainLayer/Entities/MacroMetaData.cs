/*
 * Metadata for a macro component: it keeps its own input and output lists next to the base
 * metadata fields, and it builds a MacroDetailsView to show itself. Instances are not changed in
 * place. The static factories and Initialize each clone an existing instance through the private
 * copy constructor, then overwrite chosen fields, so the source object stays as it was.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Owen.ExternalInterfaces;
using Owen.General;
using ProgramRelayFBD.DomainLayer.Entities.Elements;
using ProgramRelayFBD.PresentationLayer.Views;

namespace ProgramRelayFBD.DomainLayer.Entities;

public class MacroMetaData : ComponentMetaDataBase
{
	private bool _password;
	private List<MacroMetaDataInput> _inputs;
	private List<MacroMetaDataOutput> _outputs;

	public bool Password
	{
		get => _password;
		init => _password = value;
	}

	/// <summary>
	/// These return the live lists, not copies, so a caller that adds or removes items changes this
	/// instance.
	/// </summary>
	public List<MacroMetaDataInput> Inputs => _inputs;
	public List<MacroMetaDataOutput> Outputs => _outputs;

	public override ComponentTypesEnum Type => ComponentTypesEnum.Macro;
	
	public override Control CreateMetaDataView()
	{
		var control = new MacroDetailsView
		{
			Dock = DockStyle.Top
		};
		control.DisplayMetaData(this);
		return control;
	}

	/// <summary>
	/// Has no image, tags or dates, but both lists start empty, so Inputs and Outputs are never
	/// null.
	/// </summary>
	public MacroMetaData() : base(null, null, default, default)
	{
		_inputs = new List<MacroMetaDataInput>();
		_outputs = new List<MacroMetaDataOutput>();
	}

	public ComponentMetaDataSnapshot CreateSnapshot()
	{
		return base.CreateMetaDataSnapshot();
	}

	internal MacroMetaData(Image image, 
						  IEnumerable<string> tags,
						  DateTime creationDateTime,
						  DateTime modificationDateTime,
                          IEnumerable<MacroMetaDataInput> inputMetaDatas,
                          IEnumerable<MacroMetaDataOutput> outputMetaDatas) : base(image, tags, creationDateTime, modificationDateTime)
	{
		// ToList copies the sequences, so later changes to the caller's collections do not reach
		// this instance.
		_inputs = inputMetaDatas.ToList();
		_outputs = outputMetaDatas.ToList();
	}

	/// <summary>
	/// The chained call copies the image, tags, dates and both lists. The body then copies the
	/// remaining identity, state and descriptive fields, and sets the init-only password through
	/// its field.
	/// </summary>
	private MacroMetaData(MacroMetaData other) : this(other.Image, other.Tags, other.CreationDateTime, other.ModificationDateTime, other._inputs, other._outputs)
	{
		this.ModificationId = other.ModificationId;
		this.Image = other.Image;
		this._password = other.Password;
		this.UniqueId = other.UniqueId;
		this.Author = other.Author;
		this.Description = other.Description;
		this.GroupName = other.GroupName;
		this.InLibraryState = other.InLibraryState;
		this.InProjectState = other.InProjectState;
		this.IsSelected = other.IsSelected;
		this.Name = other.Name;
	}

    internal static MacroMetaData CreateWithScreenshot(Image image, MacroMetaData other)
    {
	    var result = new MacroMetaData(other)
	    {
		    Image = image
	    };
	    return result;
    }
    internal static MacroMetaData CreateWithoutScreenshot(MacroMetaData other)
    {
	    var result = new MacroMetaData(other)
	    {
		    Image = null
	    };
	    return result;
    }

    /// <summary>
    /// Returns a new instance that keeps this one's descriptive fields but takes the given ports,
    /// identifier, password flag and modification stamp. The object initializer runs after the copy
    /// constructor, so these values replace the copied ones.
    /// </summary>
    internal MacroMetaData Initialize(IEnumerable<MacroMetaDataInput> inputs,
                                      IEnumerable<MacroMetaDataOutput> outputs, 
                                      Guid componentUId,
                                      bool isPassword,
                                      DateTime modificationDateTime,
                                      Guid modificationId)
    {
	    var macroMetaData = new MacroMetaData(this)
	    {
		    _inputs = inputs.ToList(), 
		    _outputs = outputs.ToList(),
		    ModificationDateTime = modificationDateTime,
		    ModificationId = modificationId,
		    _password = isPassword,
		    UniqueId = componentUId,
	    };

	   return macroMetaData;
    }
}
