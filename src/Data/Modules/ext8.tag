<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
  <Name>Extension 8 I/O</Name>
  <Dev>ext8</Dev>
  <GroupName>Relay</GroupName>
  <DeviceFamily xsi:type="Series200System">
    <Name>Relay</Name>
  </DeviceFamily>
  <InputDescriptions>
    <InOutDescription>
      <Title>I1</Title>
      <PinType>Digital</PinType>
      <VariableIndex>0</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module inputs</GroupName>
      <ModuleName>DiscreteInput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>I2</Title>
      <PinType>Digital</PinType>
      <VariableIndex>1</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module inputs</GroupName>
      <ModuleName>DiscreteInput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>I3</Title>
      <PinType>Digital</PinType>
      <VariableIndex>2</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module inputs</GroupName>
      <ModuleName>DiscreteInput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>I4</Title>
      <PinType>Digital</PinType>
      <VariableIndex>3</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module inputs</GroupName>
      <ModuleName>DiscreteInput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
  </InputDescriptions>
  <OutputDescriptions>
    <InOutDescription>
      <Title>Q1</Title>
      <PinType>Digital</PinType>
      <VariableIndex>0</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module outputs</GroupName>
      <ModuleName>DiscreteOutput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>Q2</Title>
      <PinType>Digital</PinType>
      <VariableIndex>1</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module outputs</GroupName>
      <ModuleName>DiscreteOutput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>Q3</Title>
      <PinType>Digital</PinType>
      <VariableIndex>2</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module outputs</GroupName>
      <ModuleName>DiscreteOutput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
    <InOutDescription>
      <Title>Q4</Title>
      <PinType>Digital</PinType>
      <VariableIndex>3</VariableIndex>
      <RealVariableType>Bool</RealVariableType>
      <GroupName>Module outputs</GroupName>
      <ModuleName>DiscreteOutput</ModuleName>
      <Company>Relay</Company>
    </InOutDescription>
  </OutputDescriptions>
</DeviceDescription>
