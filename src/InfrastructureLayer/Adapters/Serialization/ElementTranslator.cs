/*
 * Converts scheme elements to and from their persisted store models, in both directions. Reading
 * (From) switches on the runtime type of a store model, builds a snapshot from it and passes that
 * to the matching element's FromSnapshot. Writing (To) does the reverse: it takes a snapshot from
 * the element and passes it to the store model's From. Several store model types cover more than
 * one element kind, and when reading these, the FB type stored in the model picks the element
 * class. While reading, elements that carry ids of connected elements add (element, id) pairs to a
 * list the caller supplies, so links can be resolved once every element exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements;
using ProgramRelayFBD.DomainLayer.SchemeModels.Elements.Pid;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements;
using ProgramRelayFBD.Macroes;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization
{
    /// <summary>
    /// Holds no state: every member is static and works only on its arguments.
    /// </summary>
    public sealed class ElementTranslator
    {
        /// <summary>
        /// connectedElements is only appended to and never cleared or read here. Only
        /// variable-reading, load/store FB and network-reading models add entries, one pair per
        /// stored id. A null storeModel matches no type pattern, so it reaches the default case and
        /// throws NotSupportedException.
        /// </summary>
        internal static Element From(BaseElementStoreModel storeModel, List<(Element element, Guid id)> connectedElements)
        {
            // This parameterless local function captures storeModel and connectedElements, and the
            // outer method's only statement calls it.
            Element From()
            {
                // C# tests the cases in order and the first type pattern that matches wins. A case
                // whose type is already covered by an earlier case is rejected at compile time, so
                // any new subtype case must go above its base type's case.
                switch (storeModel)
                {
                    // A variable-reading element registers its stored connection ids. The
                    // variable-writing case just below does not.
                    case VariableReadingElementStoreModel variableReading:
                        var variable =
                            ElementVariable.FromSnapshot(variableReading.CreateElementSnapshot());
                        // The helper hands back the same element instance it receives, so the case
                        // can return the result in one expression.
                        return AddToConnectedElementCollection(variable, variableReading.ConnectedElements, connectedElements);
                    case VariableWritingElementStoreModel variableWriting:
                        return ElementVarSTORE.FromSnapshot(variableWriting.CreateElementSnapshot());
                    case ElementInputStoreModel input:
                        // Unlike most cases, the snapshot is built from the nested ElementModel
                        // plus the store model's Index. Index is not part of the nested model's
                        // snapshot, so it has to be carried over separately.
                        return ElementInput.FromSnapshot(new ElementInputSnapshot(input.ElementModel.CreateElementSnapshot(), input.Index));
                    case ElementInputAnalogStoreModel inputAnalog:
                        return ElementInputAnalogue.FromSnapshot(inputAnalog.CreateElementSnapshot());

                    case ElementOutputStoreModel output:
                        // Outputs add OrderExecution alongside Index when wrapping the nested
                        // model's snapshot. If either value is left out, the rebuilt output loses
                        // it.
                        return ElementOutput.FromSnapshot(new ElementOutputSnapshot(output.ElementModel.CreateElementSnapshot(), output.Index, output.OrderExecution));

                    case ElementOutputAnalogStoreModel outputAnalog:
                        return ElementOutputAnalogue.FromSnapshot(outputAnalog.CreateElementSnapshot());
                    case ElementBlinkStoreModel blink:
                        return ElementBLINK.FromSnapshot(blink.CreateElementSnapshot());
                    case ElementTofStoreModel tof:
                        return ElementTimerTOF.FromSnapshot(tof.CreateElementSnapshot());
                    case ElementTpStoreModel tp:
                        return ElementTimerTP.FromSnapshot(tp.CreateElementSnapshot());
                    case ElementTonStoreModel ton:
                        return ElementTimerTON.FromSnapshot(ton.CreateElementSnapshot());
                    case ElementRtrigStoreModel rtrig:
                        return ElementRTRIG.FromSnapshot(rtrig.CreateElementSnapshot());
                    case ElementFtrigStoreModel ftrig:
                        return ElementFTRIG.FromSnapshot(ftrig.CreateElementSnapshot());
                    case ElementRsStoreModel rs:
                        return ElementTriggerRS.FromSnapshot(rs.CreateElementSnapshot());
                    case ElementSrStoreModel sr:
                        return ElementTriggerSR.FromSnapshot(sr.CreateElementSnapshot());
                    case ElementDtrigStoreModel dTrig:
                        return ElementDTRIG.FromSnapshot(dTrig.CreateElementSnapshot());
                    case ElementLogicStoreModel logic:
                        return ElementLogic.FromSnapshot(logic.CreateElementSnapshot());
                    case ElementAriphmeticStoreModel ariphmetic:
                        return ElementAriphmetic.FromSnapshot(ariphmetic.CreateElementSnapshot());
                    case ElementBitFunctionStoreModel bitFun:
                        // The bit-function, compare-function, conversion and counter store models
                        // each stand for several element classes. Their helpers read the FB type
                        // to pick the concrete class.
                        return FromBitFunctionStoreModel(bitFun);
                    case ElementCompareFunctionStoreModel cmpFun:
                        return FromCompareFunctionStoreModel(cmpFun);
                    case ElementFSelStoreModel fSel:
                        return ElementFSel.FromSnapshot(fSel.CreateElementSnapshot());
                    case ElementShiftStoreModel shiftStore:
                        return ElementSHIFT.FromSnapshot(shiftStore.CreateElementSnapshot());
                    case ElementConvertationStoreModel conversation:
                        return FromConvertationStoreModel(conversation);
                    case ElementCounterCtStoreModel counter:
                        return FromCounterStoreModel(counter);
                    case ElementCounterCtuStoreModel counterTumbler:
                        return ElementCounterCTU.FromSnapshot(counterTumbler.CreateElementSnapshot());
                    case ElementClockStoreModel clock:
                        return ElementClock.FromSnapshot(clock.CreateElementSnapshot());
                    case ElementClockWeekStoreModel weekClock:
                        return ElementClockWeek.FromSnapshot(weekClock.CreateElementSnapshot());
                    case ElementConstantStoreModel constStore:
                        return ElementConstant.FromSnapshot(constStore.CreateElementSnapshot());
                    case PidElementStoreModel pid:
                        return PidElement.FromSnapshot(pid.CreateElementSnapshot());
                    case PidWithValveElementStoreModel pidWithValve:
                        return PidWithValveElement.FromSnapshot(pidWithValve.CreateElementSnapshot());
                    case ElementLoadFbStoreModel loadFb:
                        // FromLoadFbStoreModel picks LD or ST first, and the connection ids are
                        // then recorded for whichever element it returns. So both load and store
                        // FB elements register links.
                        return AddToConnectedElementCollection(FromLoadFbStoreModel(loadFb), loadFb.ConnectedElements, connectedElements);
                    case NetworkVariableReadingElementStoreModel netReading:
                        // A network-reading element registers its connection ids in the same way
                        // as a local variable reader. The network-writing case below does not.
                        var reading = ElementNetReading.FromSnapshot(netReading.CreateElementSnapshot());
                        return AddToConnectedElementCollection(reading, netReading.ConnectedElements, connectedElements);
                    case NetworkVariableWritingElementStoreModel netWriting:
                        return ElementNetWriting.FromSnapshot(netWriting.CreateElementSnapshot());
                    case ElementMacroStoreModel elementMacro:
                        // Macros and ST function elements use their own snapshot factories
                        // (CreateElementMacroSnapshot and CreateStFunctionElementSnapshot) instead
                        // of CreateElementSnapshot.
                        return ElementMacro.FromSnapshot(elementMacro.CreateElementMacroSnapshot());
                    case MacroInputStoreModel macroInputStoreModel:
                        return MacroInput.FromSnapshot(macroInputStoreModel.CreateElementSnapshot());
                    case MacroOutputStoreModel macroOutputStoreModel:
                        return MacroOutput.FromSnapshot(macroOutputStoreModel.CreateElementSnapshot());

                    case StFunctionElementStoreModel stFun:
                        return StFunctionElement.FromSnapshot(stFun.CreateStFunctionElementSnapshot());
                    default:
                        // Reached by any store model type not listed above, and by null. The
                        // exception carries no message.
                        throw new NotSupportedException();
                }
            }

            return From();
        }

        /// <summary>
        /// Maps SEL_AI to ElementSEL, while LIMIT_AI, RANGE_AI and CMP_AI all share ElementCompare.
        /// Any other FB value throws NotSupportedException, with the FbNotSupported resource string
        /// formatted with that value.
        /// </summary>
        private static Element FromCompareFunctionStoreModel(ElementCompareFunctionStoreModel m)
        {
            var fb = m.ElementModel.FbType;
            switch (fb)
            {
                case FB.SEL_AI:
                    return ElementSEL.FromSnapshot(m.CreateElementSnapshot());
                case FB.LIMIT_AI:
                case FB.RANGE_AI:
                case FB.CMP_AI:
                    return ElementCompare.FromSnapshot(m.CreateElementSnapshot());

                default:
                    throw new NotSupportedException(string.Format(Owen.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType));
            }
        }

        /// <summary>
        /// Maps EXTRACT_B and PUTBIT_B to their own classes, and sends both DECODE32 and DECODE16
        /// to ElementDECODE32. Any other FB value throws, with the value named in the message.
        /// </summary>
        private static Element FromBitFunctionStoreModel(ElementBitFunctionStoreModel m)
        {
            var fb = m.ElementModel.FbType;
            switch (fb)
            {
                case FB.EXTRACT_B:
                    return ElementEXTRACT.FromSnapshot(m.CreateElementSnapshot());
                case FB.PUTBIT_B:
                    return ElementPUTBIT.FromSnapshot(m.CreateElementSnapshot());
                case FB.DECODE32:
                case FB.DECODE16:
                    return ElementDECODE32.FromSnapshot(m.CreateElementSnapshot());

                default:
                    throw new NotSupportedException(string.Format(Owen.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType));
            }
        }

        /// <summary>
        /// Maps TO_BIT, TO_INT and TO_FLOAT to their conversion elements. Any other FB value throws
        /// NotSupportedException with the value in the formatted message.
        /// </summary>
        private static Element FromConvertationStoreModel(ElementConvertationStoreModel m)
        {
            switch (m.ElementModel.FbType)
            {
                case FB.TO_BIT:
                    return ElementToBit.FromSnapshot(m.CreateElementSnapshot());
                case FB.TO_INT:
                    return ElementToInt.FromSnapshot(m.CreateElementSnapshot());
                case FB.TO_FLOAT:
                    return ElementToFloat.FromSnapshot(m.CreateElementSnapshot());

                default:
                    throw new NotSupportedException(string.Format(Owen.ProgrammableRelay.Properties.Resources.FbNotSupported, m.ElementModel.FbType));
            }
        }

        /// <summary>
        /// Reads the FB type through ElementBlockModel.ElementModel, one level deeper than the
        /// other helpers. CT and CTN share this store model, while CTU is read from its own model
        /// type in the main switch.
        /// </summary>
        private static Element FromCounterStoreModel(ElementCounterCtStoreModel m)
        {
            var fbType = m.ElementBlockModel.ElementModel.FbType;
            switch (fbType)
            {
                case FB.CT:
                    return ElementCounterCT.FromSnapshot(m.CreateElementSnapshot());
                case FB.CTN:
                    return ElementCounterCTN.FromSnapshot(m.CreateElementSnapshot());

                default:
                    throw new NotSupportedException(string.Format(Owen.ProgrammableRelay.Properties.Resources.FbNotSupported, fbType));
            }
        }

        /// <summary>
        /// Pairs one element instance with each id and appends the pairs to the shared list. For
        /// example, ids [g1, g2] append (element, g1) and then (element, g2). An empty id sequence
        /// adds nothing, but the element is still returned. AddRange enumerates the lazy Select
        /// right away, so the pairs exist as soon as this call returns.
        /// </summary>
        private static Element AddToConnectedElementCollection(Element element, IEnumerable<Guid> connectedElementIds,
            List<(Element element, Guid id)> connectedElementColection)
        {
            connectedElementColection.AddRange(connectedElementIds.Select(item => (element, item)));
            return element;
        }

        /// <summary>
        /// LD gives ElementLoadFB and ST gives ElementStoreFB; any other FB value throws. When
        /// writing, To maps both classes back to ElementLoadFbStoreModel.
        /// </summary>
        private static Element FromLoadFbStoreModel(ElementLoadFbStoreModel m)
        {
            var fb = m.ElementModel.FbType;
            switch (fb)
            {
                case FB.LD:
                    return ElementLoadFB.FromSnapshot(m.CreateElementSnapshot());
                case FB.ST:
                    return ElementStoreFB.FromSnapshot(m.CreateElementSnapshot());

                default:
                    throw new NotSupportedException(string.Format(Owen.ProgrammableRelay.Properties.Resources.FbNotSupported, fb));
            }
        }

        /// <summary>
        /// The inverse of From. Most cases call the element's CreateSnapshot. Trigger-type blocks
        /// call CreateElementBlockSnapshot instead, and the grouped cases call
        /// CreateElementSnapshot through the base Element reference. No connection list is involved
        /// here.
        /// </summary>
        internal static BaseElementStoreModel To(Element element)
        {
            BaseElementStoreModel From()
            {
                // First match wins here as in From. Because an earlier case that covers a later
                // type is a compile error, new element classes must go above any class they derive
                // from.
                switch (element)
                {
                    // The branches are not laid out in the same order as in From, but each element
                    // type still maps back to the store model type that From reads it from.
                    case ElementVarSTORE variableSTORE:
                        return VariableWritingElementStoreModel.From(variableSTORE.CreateSnapshot());
                    case ElementConstant constant:
                        return ElementConstantStoreModel.From(constant.CreateSnapshot());
                    case ElementVariable variable:
                        return VariableReadingElementStoreModel.From(variable.CreateSnapshot());
                    case MacroInput macroInput:
                        return MacroInputStoreModel.From(macroInput.CreateSnapshot());
                    case MacroOutput macroOutput:
                        return MacroOutputStoreModel.From(macroOutput.CreateSnapshot());
                    case ElementInputAnalogue elementInputAnalogue:
                        return ElementInputAnalogStoreModel.From(elementInputAnalogue.CreateSnapshot());
                    case ElementInput elementInput:
                        return ElementInputStoreModel.From(elementInput.CreateSnapshot());
                    case ElementOutputAnalogue elementOutputAnalogue:
                        return ElementOutputAnalogStoreModel.From(elementOutputAnalogue.CreateSnapshot());
                    case ElementOutput elementOutput:
                        return ElementOutputStoreModel.From(elementOutput.CreateSnapshot());
                    case ElementBLINK block:
                        return ElementBlinkStoreModel.From(block.CreateSnapshot());
                    case ElementTimerTOF tof:
                        return ElementTofStoreModel.From(tof.CreateSnapshot());
                    case ElementTimerTON ton:
                        return ElementTonStoreModel.From(ton.CreateSnapshot());
                    case ElementTimerTP tp:
                        return ElementTpStoreModel.From(tp.CreateSnapshot());
                    case ElementRTRIG block:
                        // The five trigger-type elements here (RTRIG, FTRIG, RS, SR, DTRIG) take
                        // their snapshot from CreateElementBlockSnapshot, not CreateSnapshot.
                        return ElementRtrigStoreModel.From(block.CreateElementBlockSnapshot());
                    case ElementFTRIG block:
                        return ElementFtrigStoreModel.From(block.CreateElementBlockSnapshot());
                    case ElementTriggerRS block:
                        return ElementRsStoreModel.From(block.CreateElementBlockSnapshot());
                    case ElementTriggerSR block:
                        return ElementSrStoreModel.From(block.CreateElementBlockSnapshot());
                    case ElementDTRIG block:
                        return ElementDtrigStoreModel.From(block.CreateElementBlockSnapshot());
                    case ElementLogic block:
                        return ElementLogicStoreModel.From(block.CreateSnapshot());
                    case ElementAriphmetic block:
                        return ElementAriphmeticStoreModel.From(block.CreateElementSnapshot());
                    case ElementEXTRACT _:
                    case ElementPUTBIT _:
                    case ElementDECODE32 _:
                        // EXTRACT, PUTBIT and DECODE32 all serialize to the one bit-function store
                        // model. On reading, FromBitFunctionStoreModel uses the stored FB type to
                        // choose the class again.
                        return ElementBitFunctionStoreModel.From(element.CreateElementSnapshot());
                    case ElementCompare _:
                    case ElementSEL _:
                        // Compare and SEL elements share the compare-function store model. On
                        // reading, SEL_AI gives back ElementSEL and the other compare FB types
                        // give back ElementCompare.
                        return ElementCompareFunctionStoreModel.From(element.CreateElementSnapshot());
                    case ElementFSel elementFsel:
                        return ElementFSelStoreModel.From(elementFsel.CreateElementSnapshot());
                    case ElementSHIFT elementShift:
                        return ElementShiftStoreModel.From(elementShift.CreateElementSnapshot());
                    case ElementToBit _:
                    case ElementToInt _:
                    case ElementToFloat _:
                        // The three conversion classes share one store model. The FB type carried
                        // in the snapshot lets FromConvertationStoreModel rebuild the right class.
                        return ElementConvertationStoreModel.From(element.CreateElementSnapshot());
                    case ElementCounterCT elementCounterCt:
                        return ElementCounterCtStoreModel.From(elementCounterCt.CreateSnapshot());
                    case ElementCounterCTN elementCounterCtn:
                        // CT and CTN both write an ElementCounterCtStoreModel.
                        // FromCounterStoreModel tells them apart by the FB type under
                        // ElementBlockModel.
                        return ElementCounterCtStoreModel.From(elementCounterCtn.CreateSnapshot());
                    case ElementCounterCTU elementCounterCtu:
                        return ElementCounterCtuStoreModel.From(elementCounterCtu.CreateSnapshot());
                    case ElementClockWeek elementWeekClock:
                        return ElementClockWeekStoreModel.From(elementWeekClock.CreateSnapshot());
                    case ElementClock elementClock:
                        return ElementClockStoreModel.From(elementClock.CreateSnapshot());
                    case PidElement elementPid:
                        return PidElementStoreModel.From(elementPid.CreateSnapshot());
                    case PidWithValveElement elementPidValve:
                        return PidWithValveElementStoreModel.From(elementPidValve.CreateSnapshot());
                    case ElementStoreFB elementStoreFb:
                        // Store and load FB elements both write ElementLoadFbStoreModel. Reading
                        // it back relies on the FB type being LD or ST.
                        return ElementLoadFbStoreModel.From(elementStoreFb.CreateSnapshot());
                    case ElementLoadFB elementLoadFb:
                        return ElementLoadFbStoreModel.From(elementLoadFb.CreateSnapshot());
                    case ElementNetWriting netWriting:
                        return NetworkVariableWritingElementStoreModel.From(netWriting.CreateSnapshot());
                    case ElementNetReading netReading:
                        return NetworkVariableReadingElementStoreModel.From(netReading.CreateSnapshot());
                    case ElementMacro elementMacro:
                        return ElementMacroStoreModel.From(elementMacro.CreateSnapshot());
                    case StFunctionElement elementMacro:
                        return StFunctionElementStoreModel.From(elementMacro.CreateSnapshot());
                    default:
                        // The message is the element's full type name. A null element also lands
                        // here, and then the GetType call on it throws NullReferenceException
                        // rather than NotSupportedException.
                        throw new NotSupportedException(element.GetType().FullName);
                }
            }

            return From();
        }

    }
}
