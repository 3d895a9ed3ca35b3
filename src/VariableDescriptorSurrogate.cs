using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ValueObjects;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Заменяет все объекты класса <see cref="BaseVariableInfo"/> на объекты класса <see cref="VariableDescriptor"/>, которые полностью совпадают с ними
    /// за исключением того класса, что он описывает переменные из программы, которая загружена во вкладке <seealso cref="DevicesProgramsViewForm"/>.
    /// </summary>
    public sealed class VariableDescriptorSurrogate : ISerializationSurrogate
    {
        private readonly IVariableSource _variableSource;

        /// <summary>
        /// Устанавливает источник переменных, объекты которых нужно заменить.
        /// </summary>
        /// <param name="variableSource"></param>
        public VariableDescriptorSurrogate(IVariableSource variableSource)
        {
            _variableSource = variableSource;
        }

        /// <summary>
        /// Used only while reading data; writing through this surrogate is not supported.
        /// </summary>
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Заменяет объект класса <see cref="BaseVariableInfo"/> на объект класса <see cref="VariableDescriptor"/>.
        /// </summary>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            // Fills the object's serializable fields from the stream so its UniqueId can be read.
            var members = FormatterServices
                .GetSerializableMembers(obj.GetType())
                .OfType<FieldInfo>();
            foreach (var member in members)
            {
                member.SetValue(obj, info.GetValue(member.Name, member.FieldType));
            }
            // The filled object is thrown away and the descriptor with the same UniqueId takes its
            // place in the loaded object graph.
            return _variableSource.GetVariableDescriptor(((BaseVariableInfo)obj).UniqueId);
        }
    }
}
