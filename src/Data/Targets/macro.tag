<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Name>Macro</Name>
  <Dev>macro</Dev>
  <GroupName>Macro</GroupName>
  <Image>Resources/blank.png</Image>
  <CodePage>1251</CodePage>
  <CanSetTime>true</CanSetTime>
  <CanFilterInput>true</CanFilterInput>
  <CanFloat>true</CanFloat>
  <DeviceFamily xsi:type="Series200System">
    <Name>Relay</Name>
  </DeviceFamily>
  <Architecture>
    <MaxCountVariable>256</MaxCountVariable>
    <MaxCountFB>128</MaxCountFB>
    <StorageDescriptions>
      <StorageDescription>
        <StorageType>Rom</StorageType>
        <Size>32768</Size>
      </StorageDescription>
      <StorageDescription>
        <StorageType>Ram</StorageType>
        <Size>4096</Size>
      </StorageDescription>
      <StorageDescription>
        <StorageType>Retain</StorageType>
        <Size>64</Size>
      </StorageDescription>
      <StorageDescription>
        <StorageType>Timer</StorageType>
        <Size>256</Size>
      </StorageDescription>
    </StorageDescriptions>
  </Architecture>
  <InputDescriptions />
  <OutputDescriptions />
</DeviceDescription>
