/*
 * Base for variables added on top of another variable. Each one keeps its own id, the id of the
 * linked variable, a variable type and a storage type limited to Retain or Static. It accepts no
 * references to other variables and reports none. The first call to GetRealVariable for a program
 * allocates a slot index and creates the variable; later calls return the variable at the stored
 * index. GetTypeFromRemoteVariable lets subclasses pick a type from a remote network variable.
 */
using Owen.ExternalInterfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Helper;
using System;
using System.Collections.Generic;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model
{
    /// <summary>
    /// Представляет базовый класс для дополнительных переменных.
    /// </summary>
    public abstract class BaseAdditionalVariable : BaseVariableInfo
    {
        /// <summary>
        /// Возвращает тип памяти в которой хранятся значения переменных.
        /// </summary>
        public StorageType StorageType { get; }

        /// <summary>
        /// Возвращает уникальный идентификатор связанной переменной.
        /// </summary>
        internal Guid LinkedVariableUId { get; }

        /// <summary>
        /// Возвращает или задает тип переменной. 
        /// </summary>
        protected VariableType VariableType { get; set; }

        protected BaseAdditionalVariable(Guid variableUniqueId, Guid linkedVariableUniqueId, VariableType variableType, StorageType storageType)
            : base(variableUniqueId)
        {
            // Any storage type other than Retain or Static is rejected with an ArgumentException.
            if (storageType != StorageType.Retain && storageType != StorageType.Static)
            {
                throw new ArgumentException(nameof(storageType));
            }

            StorageType = storageType;
            VariableType = variableType;
            LinkedVariableUId = linkedVariableUniqueId;
        }

        public override bool IsVirtual => false;

        protected override VariableType GetVariableType()
        {
            return VariableType;
        }

        protected override void SetVariableType(VariableType variableType)
        {
            VariableType = variableType;
        }

        public override void AddVariableReference(BaseReferenceToVariableDescriptor reference)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Создаёт описатели переменных для заданной переменной.
        /// </summary>
        public override IEnumerable<BaseReferenceToVariableDescriptor> GetReferences()
        {
            yield break;
        }

        public override BaseVariable GetRealVariable(ProgramCode program)
        {
            // A value of -1 means no slot has been allocated yet; once set, the stored index is
            // reused.
            if (_indexVariable != -1)
            {
                return program.GetVariable(_indexVariable);
            }

            // The index is stored before the variable is created, so a second call returns the
            // same variable through program.GetVariable instead of creating another.
            _indexVariable = program.GetNextIndexVariable();
            return program.CreateVariable(_indexVariable, VariableType, StorageType);
        }

        protected static VariableType GetTypeFromRemoteVariable(RemoteNetworkVariableInfo remoteVariable)
        {
            switch (remoteVariable.TypeVariable)
            {
                case VariableType.Boolean:
                    {
                        return VariableType.Boolean;
                    }
                case VariableType.FloatingPoint:
                    {
                        return VariableType.FloatingPoint;
                    }
                // A remote SignedDoubleInteger is narrowed by register width: one register gives
                // SignedInteger and two give SignedDoubleInteger. Any other count throws
                // NotSupportedException, as do types other than the three listed.
                case VariableType.SignedDoubleInteger:
                    {
                        return remoteVariable.VariableModel.GetRegisterCount() switch
                        {
                            1 => VariableType.SignedInteger,
                            2 => VariableType.SignedDoubleInteger,
                            _ => throw new NotSupportedException(),
                        };
                    }
                default:
                    {
                        throw new NotSupportedException();
                    }
            }
        }
    }
}
