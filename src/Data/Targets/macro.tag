<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Dev>macro</Dev>
  <Name>Macro</Name>
  <GroupName>Macro</GroupName>
  <Image>Resources/blank.png</Image>
  <DeviceFamily xsi:type="Series200System" />
  <CodePage>1251</CodePage>
  <CanFloat>true</CanFloat>
  <CanSetTime>true</CanSetTime>
  <CanSetKey>false</CanSetKey>
  <CanFilterInput>true</CanFilterInput>
  <StSupported>false</StSupported>
  <ExtensionSlotCount>0</ExtensionSlotCount>
  <DiscreteInputCount>0</DiscreteInputCount>
  <AnalogInputCount>0</AnalogInputCount>
  <DiscreteOutputCount>0</DiscreteOutputCount>
  <AnalogOutputCount>0</AnalogOutputCount>
  <InputDescriptions />
  <OutputDescriptions />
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
