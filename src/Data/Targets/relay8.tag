<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Dev>relay8</Dev>
  <Name>Relay 8 I/O</Name>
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
  <DiscreteInputCount>6</DiscreteInputCount>
  <AnalogInputCount>0</AnalogInputCount>
  <DiscreteOutputCount>4</DiscreteOutputCount>
  <AnalogOutputCount>0</AnalogOutputCount>
  <InputDescriptions>
    <InOutDescription VariableIndex="0" Title="I1" PinType="Bool" />
    <InOutDescription VariableIndex="1" Title="I2" PinType="Bool" />
    <InOutDescription VariableIndex="2" Title="I3" PinType="Bool" />
    <InOutDescription VariableIndex="3" Title="I4" PinType="Bool" />
    <InOutDescription VariableIndex="4" Title="I5" PinType="Bool" />
    <InOutDescription VariableIndex="5" Title="I6" PinType="Bool" />
  </InputDescriptions>
  <OutputDescriptions>
    <InOutDescription VariableIndex="0" Title="Q1" PinType="Bool" />
    <InOutDescription VariableIndex="1" Title="Q2" PinType="Bool" />
    <InOutDescription VariableIndex="2" Title="Q3" PinType="Bool" />
    <InOutDescription VariableIndex="3" Title="Q4" PinType="Bool" />
  </OutputDescriptions>
  <Architecture>
    <Alignment>4</Alignment>
    <StackCellSize>4</StackCellSize>
    <StorageDescriptions>
      <StorageDescription StorageType="Input" Size="32" />
      <StorageDescription StorageType="Output" Size="32" />
      <StorageDescription StorageType="Ram" Size="2048" />
      <StorageDescription StorageType="Retain" Size="32" />
      <StorageDescription StorageType="Static" Size="8192" />
      <StorageDescription StorageType="Timer" Size="256" />
    </StorageDescriptions>
  </Architecture>
</DeviceDescription>
