/*
 * Abstract base for the retain read/write elements: it creates them at the origin with block type
 * INS10, shares one static Arial title font between instances, and reports device compatibility by
 * whether input discrete register storage exists.
 */
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD;

[Serializable]
public abstract class ElementRetain : Element, IExclusiveElement
{
    protected NTextPrimitive textTitle;

    /// <summary>
    /// Static and not serialized; recreated in CreateNonSerializedObjects when null, and replaced
    /// by each titled construction.
    /// </summary>
    [NonSerialized]
    protected static Font fontTitle;

    protected ElementRetain()
    {
    }

    protected ElementRetain(string title)
        : base(title, null, new NPointF(0, 0), false, FB.INS10)
    {
        fontTitle = new Font("Arial", sizeFontTitle);
    }

    public override void CreateNonSerializedObjects()
    {
        base.CreateNonSerializedObjects();

        if (fontTitle == null)
        {
            fontTitle = new Font("Arial", sizeFontTitle);
        }
    }

    public bool CheckCompatibility(DeviceDescription description, out string error)
    {
        error = null;
        // A null description is treated as compatible.
        if (description == null)
        {
            return true;
        }
        else
        {
            if (DeviceDescription.ExistTypeStorage(description, StorageType.InputDiscreteReg))
            {
                return true;
            }
            error = this.Parent != null ? Resources.String323 : Resources.String431;
            return false;
        }
    }
}
