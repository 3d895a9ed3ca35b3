/*
 * Records that one named property of a document element refers to a variable descriptor. It can
 * clear that property through reflection, write a descriptor into it through the element's
 * container interface, and check type changes against the element's ports. Equality and hashing
 * use the element and the property name.
 */
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;

namespace ProgramRelayFBD.Helper {

  /// <summary>
  /// Представляет ссылку на переменную, созданную в документе.
  /// </summary>
  [Serializable]
  [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Созданно для удобства сериализации.")]
  public sealed class VariableReferenceFromDocument : BaseReferenceToVariableDescriptor, ICopyVariableReferenceTo {
    private readonly Element _element;
    private readonly string _propertyName;

    internal Element Element {
      get { return _element; }
    }

    public VariableReferenceFromDocument(Element element, string propertyName, ReferenceToDocumentType referenceType, ReferenceAction referenceAction)
       : base(referenceType, referenceAction) {
      _element = element;
      _propertyName = propertyName;
    }

    public override void ClearReference() {
      // Looks up the property by name on the element's Property object and sets it to
      // EmptyVariableInfo.Instance. An unknown name does nothing.
      var properyElement = _element.Property;
      PropertyInfo propInfo = properyElement.GetType().GetProperty(_propertyName);

      if (propInfo != null) {
        propInfo.SetValue(properyElement, EmptyVariableInfo.Instance, null);
      }
    }

    public override string GetPath() {
      // An element without a Drawing is reported with the ElementDoesNotExistAlready resource text
      // instead of its own string.
      if (_element.Drawing == null) {
        return Properties.Resources.ElementDoesNotExistAlready;
      }

      return _element.ToString();
    }

    public override bool EqualsTarget(object target) {
      return _element == target;
    }

    public override bool CanChangeVariableType(VariableType newType) {
      return _element.ArePortsCompatible(newType);
    }

    public void CopyTo(IVariableDescriptor variableDescriptor) {
      var varContainer = _element as IVariableDescriptorContainer;

      if (varContainer == null) {
        throw new InvalidOperationException();
      }

      // A descriptor the element already holds is not set again. An element that is not a
      // descriptor container throws InvalidOperationException.
      if (varContainer.GetVariableDescriptors().Contains(variableDescriptor)) {
        return;
      }

      varContainer.SetVariableDescriptor(_propertyName, variableDescriptor);
    }

    #region Переопределение членов класса Object

    public override bool Equals(object obj) {
      var other = obj as VariableReferenceFromDocument;

      if (other == null) {
        return false;
      }

      // Two references are equal only for the same element and a property name that matches
      // ordinally.
      return other._element == _element && String.Equals(other._propertyName, _propertyName, StringComparison.Ordinal);
    }

    public override int GetHashCode() {
      unchecked {
        // Combines the same two fields that Equals compares. The multiply by 397 wraps under
        // unchecked, and a null field counts as 0.
        return (((_element != null) ? _element.GetHashCode() : 0) * 397) ^ ((_propertyName != null) ? _propertyName.GetHashCode() : 0);
      }
    }

    public override string ToString() => $"[ElementId={_element.UniqueId}, PropertyName={_propertyName}]";

    #endregion

  }

}
