<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Dev>relay12</Dev>
  <Name>Relay 12 I/O</Name>
  <GroupName>Relay</GroupName>
  <Image>Resources/blank.png</Image>
  <DeviceFamily xsi:type="Series200System" />
  <CodePage>1251</CodePage>
  <CanFloat>true</CanFloat>
  <CanSetTime>true</CanSetTime>
  <CanSetKey>false</CanSetKey>
  <CanFilterInput>true</CanFilterInput>
  <StSupported>false</StSupported>
  <ExtensionSlotCount>0</ExtensionSlotCount>
  <DiscreteInputCount>8</DiscreteInputCount>
  <AnalogInputCount>4</AnalogInputCount>
  <DiscreteOutputCount>8</DiscreteOutputCount>
  <AnalogOutputCount>2</AnalogOutputCount>
  <InputDescriptions>
    <InOutDescription VariableIndex="0" Title="I1" PinType="Bool" />
    <InOutDescription VariableIndex="1" Title="I2" PinType="Bool" />
    <InOutDescription VariableIndex="2" Title="I3" PinType="Bool" />
    <InOutDescription VariableIndex="3" Title="I4" PinType="Bool" />
    <InOutDescription VariableIndex="4" Title="I5" PinType="Bool" />
    <InOutDescription VariableIndex="5" Title="I6" PinType="Bool" />
    <InOutDescription VariableIndex="6" Title="I7" PinType="Bool" />
    <InOutDescription VariableIndex="7" Title="I8" PinType="Bool" />
    <InOutDescription VariableIndex="8" Title="AI9" PinType="Float" />
    <InOutDescription VariableIndex="9" Title="AI10" PinType="Float" />
    <InOutDescription VariableIndex="10" Title="AI11" PinType="Float" />
    <InOutDescription VariableIndex="11" Title="AI12" PinType="Float" />
  </InputDescriptions>
  <OutputDescriptions>
    <InOutDescription VariableIndex="0" Title="Q1" PinType="Bool" />
    <InOutDescription VariableIndex="1" Title="Q2" PinType="Bool" />
    <InOutDescription VariableIndex="2" Title="Q3" PinType="Bool" />
    <InOutDescription VariableIndex="3" Title="Q4" PinType="Bool" />
    <InOutDescription VariableIndex="4" Title="Q5" PinType="Bool" />
    <InOutDescription VariableIndex="5" Title="Q6" PinType="Bool" />
    <InOutDescription VariableIndex="6" Title="Q7" PinType="Bool" />
    <InOutDescription VariableIndex="7" Title="Q8" PinType="Bool" />
    <InOutDescription VariableIndex="8" Title="AO9" PinType="Float" />
    <InOutDescription VariableIndex="9" Title="AO10" PinType="Float" />
  </OutputDescriptions>
  <Architecture>
    <Alignment>4</Alignment>
    <StackCellSize>4</StackCellSize>
    <StorageDescriptions>
      <StorageDescription StorageType="Input" Size="32" />
      <StorageDescription StorageType="Output" Size="32" />
      <StorageDescription StorageType="Ram" Size="4096" />
      <StorageDescription StorageType="Retain" Size="64" />
      <StorageDescription StorageType="Static" Size="16384" />
      <StorageDescription StorageType="Timer" Size="256" />
    </StorageDescriptions>
  </Architecture>
</DeviceDescription>
