/*
 * Picks the first free register and bit for a new device variable. Storage areas are tried in
 * order, and each one's register range becomes a candidate list. Registers taken by existing
 * variables are struck from that list. The first remaining register with a free bit wins; a Float
 * also needs its following register free. Existing Bool variables don't block a new Bool, which
 * instead shares their register and takes its lowest unused bit.
 */
using System.Collections.Generic;
using System.Linq;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
    internal sealed class GetNextNetworkAddressService : IGetNextNetworkAddressService
    {
        public bool GetNextAddress(IEnumerable<StorageDescription> storages, IEnumerable<IRs485VariableInfo> deviceVariables,
            VariableType variableType, out uint register, out uint bit)
        {
            // The list is built once because the helper walks it for every storage and every
            // candidate register.
            var variables = deviceVariables.ToList();
            foreach (var storage in storages)
            {
                storage.GetRegisterRange(out var startRegister, out var registerCount);
                if (GetNextAddress(startRegister, registerCount, variableType, variables, out register, out bit))
                    return true;
            }

            // No storage had room, so both outputs are zero and the result is false.
            register = 0;
            bit = 0;
            return false;
        }

        private static bool GetNextAddress(int startRegister, int registerCount, VariableType variableType,
            ICollection<IRs485VariableInfo> deviceVariables, out uint register, out uint bit)
        {
            register = 0;
            bit = 0;

            var freeRegisters = new List<uint>();
            // Example: startRegister 10 and registerCount 3 give the candidates 10, 11 and 12.
            for (var reg = (uint)startRegister; reg < startRegister + registerCount; reg++)
                freeRegisters.Add(reg);

            foreach (var variableInfo in deviceVariables)
            {
                var variableSize = variableInfo.GetRegisterCount();
                // When both the new and the existing variable are Bool, the register stays a
                // candidate so several Bools can pack into its bits. Any other pair strikes the
                // registers in use: a Float at 11 spanning two registers removes 11 and 12.
                if (variableType == VariableType.Bool && variableInfo.Type == VariableType.Bool)
                    continue;

                freeRegisters.RemoveAll(r => r >= variableInfo.Register && r <= variableInfo.Register + variableSize - 1);
            }

            if (freeRegisters.Count == 0)
                return false;

            // A Float takes two registers, so its second register must be a candidate too.
            var typeSize = variableType == VariableType.Float ? 2u : 1u;
            register = freeRegisters[0];
            for (var index = 0; index < freeRegisters.Count; index++)
            {
                var currentRegister = freeRegisters[index];
                // For a new non-Bool variable, registers holding Bools were already struck, so
                // this list is empty and bit 0 is chosen.
                var usedBits = deviceVariables
                    .Where(v => v.Type == VariableType.Bool && v.Register == currentRegister)
                    .Select(v => v.Bit)
                    .ToList();

                // A register whose 16 bits (0..15) are all taken is skipped, and so is one that the
                // type would overrun; if it is the last candidate, there is no address.
                if (usedBits.Count > 15 || !freeRegisters.Contains(currentRegister + typeSize - 1))
                {
                    if (index == freeRegisters.Count - 1)
                        return false;
                    continue;
                }

                // Example: a new Bool, existing Bools at register 10 on bits 0 and 1, and
                // candidates 10, 11 and 12. Register 10 has 2 used bits and passes, so the result
                // is register 10, bit 2.
                register = currentRegister;
                // Takes the lowest unused bit; a non-Bool variable also gets bit 0 of the first
                // free register with room for it.
                for (uint bitNumber = 0; bitNumber <= 15; bitNumber++)
                {
                    if (!usedBits.Contains(bitNumber))
                    {
                        bit = bitNumber;
                        return true;
                    }
                }
            }

            return true;
        }
    }
}
