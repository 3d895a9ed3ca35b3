/*
 * Edits a device's connection settings in a dialog: a combo box offers a serial-port settings
 * object and an Ethernet settings object, and a property grid edits whichever one is selected.
 * Device values flow into the serial settings on load. When OK is clicked, they flow back onto the
 * device together with the IP address and a new connection service chosen by the selected item.
 * The nested sorter, order attribute and pair class reorder grid properties by their PropertyOrder
 * numbers. The port converter rebuilds the port list from the registry each time the grid asks for
 * choices.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Nevron.UI.WinForm.Controls;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.Properties;
using ProgramRelayFBD.DomainLayer.Services;
using ProgramRelayFBD.InfrastructureLayer.Adapters.MainFormStates;

namespace ProgramRelayFBD
{
    public partial class SettingSerialPort : NForm
    {
        /// <summary>
        /// Device being edited, set only by the device constructor; the Load and OK handlers read
        /// it, so the form must be built through that constructor.
        /// </summary>
        private readonly Device _device;

        /// <summary>
        /// Holds the IP address edited in the grid; it is created from the device's address, and a
        /// null address throws ArgumentNullException in the SettingsEthernet constructor.
        /// </summary>
        public SettingsEthernet EthernetSetting { get; }
        /// <summary>
        /// Starts at the class defaults and is overwritten from the device in OnLoad.
        /// </summary>
        public SettingPort SerialSetting { get; } = new SettingPort();
        public SettingSerialPort()
        {
            InitializeComponent();
        }

        public SettingSerialPort(Device device) : this()
        {
            _device = device;
            EthernetSetting = new SettingsEthernet(device.IpAddress);

            _interfaceSelectionLabel.Text = Resources.CommunicationInterfaceType;

            _interfaceSelectionCombobox.Items.Add(SerialSetting);
            _interfaceSelectionCombobox.Items.Add(EthernetSetting);

            // Index 0 is the serial item and index 1 the Ethernet item, in the order added above;
            // a connection name containing "COM" selects serial, and anything else selects
            // Ethernet.
            _interfaceSelectionCombobox.SelectedIndex = device.GetConnectionName().Contains("COM") ? 0 : 1;
            // SelectedIndex is set before the change handler below is attached, so the grid must
            // be pointed at the initial item here.
            propertyPort.SelectedObject = _interfaceSelectionCombobox.SelectedItem;

            _interfaceSelectionCombobox.SelectedIndexChanged += (s, e) =>
            {
                propertyPort.SelectedObject = _interfaceSelectionCombobox.SelectedItem;
            };

            propertyPort.PropertyValueChanged += OnPropertyValueChanged;
        }

        private void OnPropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            // Asks the grid for an error text for the property just edited; a non-empty text is
            // shown as a warning, while an empty or null one means the value passed.
            var message = ((PropertyGrid)s).GetDataError(e.ChangedItem.PropertyDescriptor);
            if (!string.IsNullOrEmpty(message))
            {
                MessageBoxEx.Show(message,
                                  Brand.Current.AppTitle,
                                  MessageBoxButtons.OK,
                                  OwenSystemImages.Exclamation);
                return;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // Runs before the dialog closes, since the button's DialogResult is OK; serial and
            // Ethernet values are both copied whichever interface is selected, and only the
            // connection service depends on the choice.
            _device.PortName = SerialSetting.Port;
            // Each enum member's number equals its meaning, so Convert.ToInt32 yields the raw
            // value: DataBits.data_8 gives 8 and BaudRate.baud_9600 gives 9600.
            _device.DataBits = Convert.ToInt32(SerialSetting.LenData);
            // The cast keeps the underlying number: no=0, odd=1 and even=2 line up with None, Odd
            // and Even in System.IO.Ports.Parity.
            _device.Parity = (System.IO.Ports.Parity)SerialSetting.Prty;
            _device.BaudRate = Convert.ToInt32(SerialSetting.bPS);
            _device.StopBits = SerialSetting.StopBit;
            _device.AddressDevice = SerialSetting.AddressDevice;

            _device.IpAddress = EthernetSetting.DeviceIpAddress;

            // The selected item's type decides the service: the Ethernet settings object gives an
            // EthernetConnectionService, and the serial one gives a SerialPortConnectionService.
            _device.ConnectionService = _interfaceSelectionCombobox.SelectedItem is SettingsEthernet ? (BaseConnectionService)new EthernetConnectionService() : new SerialPortConnectionService();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Load runs after the constructor, so when the form is first shown the serial settings
            // take the device's values in place of the class defaults.
            SerialSetting.Port = _device.PortName;
            SerialSetting.LenData = (DataBits)_device.DataBits;
            SerialSetting.Prty = (Parity)_device.Parity;
            // An integer-to-enum cast accepts any number: 9600 becomes baud_9600, while a rate
            // with no member keeps its number as an unnamed value.
            SerialSetting.bPS = (BaudRate)_device.BaudRate;
            SerialSetting.StopBit = _device.StopBits;
            SerialSetting.AddressDevice = _device.AddressDevice;

            // Passes the grid, an empty string and the currently selected settings object to the
            // shared main-form state handler.
            DefaultMainFormState.Instance.HandleSelectProperty(propertyPort, string.Empty, _interfaceSelectionCombobox.SelectedItem);
        }

        #region Объявление класса порта и перечислений
       
        /// <summary>
        /// Attached to SettingPort through its TypeConverter attribute, so that class's properties
        /// reach the grid ordered by their PropertyOrder numbers.
        /// </summary>
        public class PropertySorter : ExpandableObjectConverter
        {
            public override bool GetPropertiesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
            {
                //Получить должным образом сформированный набор свойств чтобы упорядочить
                PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
                // Pairs each property name with its order, using 0 when the attribute is absent;
                // for SettingPort this gives Port 1, bPS 2, LenData 3, Prty 4, StopBit 5 and
                // AddressDevice 6, and any unattributed property sorts ahead of them.
                ArrayList orderedProperties = new ArrayList();

                foreach (PropertyDescriptor pd in pdc)
                {
                    Attribute attribute = pd.Attributes[typeof(PropertyOrderAttribute)];

                    if (attribute != null)
                    {
                        PropertyOrderAttribute poa = (PropertyOrderAttribute)attribute;
                        orderedProperties.Add(new PropertyOrderPair(pd.Name, poa.Order));
                    }
                    else
                        orderedProperties.Add(new PropertyOrderPair(pd.Name, 0));
                }

                // The sort uses PropertyOrderPair.CompareTo: lower order first, and equal orders
                // by name.
                orderedProperties.Sort();

                ArrayList propertyNames = new ArrayList();
                foreach (PropertyOrderPair pop in orderedProperties)
                {
                    propertyNames.Add(pop.Name);
                }

                // Sorting the original collection by the name list returns the same descriptors in
                // the new order.
                return pdc.Sort((string[])propertyNames.ToArray(typeof(string)));
            }
        }

        /// <summary>
        /// Атрибуты которые могут упорядочивать
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public class PropertyOrderAttribute : Attribute
        {
            public PropertyOrderAttribute(int order)
            {
                Order = order;
            }

            /// <summary>
            /// Position of the property in the grid; PropertySorter lists smaller numbers first.
            /// </summary>
            public int Order { get; }
        }

        /// <summary>
        /// Необходим для упорядачивания
        /// </summary>
        public class PropertyOrderPair : IComparable
        {
            private readonly int _order;
            private readonly string _name;

            /// <summary>
            /// Имя свойства
            /// </summary>
            public string Name
            {
                get { return _name; }
            }

            public PropertyOrderPair(string name, int order)
            {
                _order = order;
                _name = name;
            }

            /// <summary>
            /// obj must be a PropertyOrderPair, or the cast throws InvalidCastException. Orders 1
            /// and 2 give -1, so order 1 comes first; two order-0 properties fall back to
            /// string.Compare of their names.
            /// </summary>
            public int CompareTo(object obj)
            {
                int otherOrder = ((PropertyOrderPair)obj)._order;

                if (otherOrder == _order)
                {
                    //Упорядочить по имени
                    string otherName = ((PropertyOrderPair)obj)._name;
                    return string.Compare(_name, otherName);
                }

                if (otherOrder > _order)
                    return -1;

                return 1;
            }
        }

        /// <summary>
        /// Supplies the Port dropdown: the choice list is rebuilt from the registry each time the
        /// grid requests it, and exclusive values mean only listed ports can be chosen.
        /// </summary>
        internal class PortTypeConverter : StringConverter
        {
            internal ArrayList arrayPortValue = new ArrayList();
            internal void ScanPort()
            {
                arrayPortValue.Clear();

                // Under this Windows key each value's data holds a port name, and that data, not
                // the value name, is collected; a missing key leaves the list empty.
                using (var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM"))
                {
                    if (regKey == null) return;

                    var names = regKey.GetValueNames();
                    foreach (var name in names)
                    {
                        arrayPortValue.Add(regKey.GetValue(name));
                    }
                }
            }

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }
            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                return true;
            }
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                ScanPort();//Обновляем список COM-портов
                return new StandardValuesCollection(arrayPortValue);
            }

        }

        /// <summary>
        /// Класс обозначает родительский класс комплекса настроек одного и соединений
        /// </summary>
        [TypeConverter(typeof(PropertySorter))]
        public class SettingPort
        {
            [MyCategory("String468")]
            [MyDisplayName("String469")]
            [MyDescription("String470")]
            // ReSharper disable once PossibleNullReferenceException
            [TypeConverter(typeof(PortTypeConverter))]
            [PropertyOrder(1)]
            public string Port { get; set; } = "";
            /// <summary>
            /// Returning false marks the value as not to be serialized, which the property grid
            /// also uses to draw it as a default value rather than in bold; the other
            /// ShouldSerialize methods below do the same.
            /// </summary>
            public bool ShouldSerializePort()
            {
                return false;
            }
            /// <summary>
            /// ReadOnly(true) shows the rate but blocks editing, as with data bits, parity and stop
            /// bits below, which leaves Port and AddressDevice as the only editable serial values.
            /// </summary>
            [MyCategory("String468")]
            [MyDisplayName("String439")]
            [TypeConverter(typeof(EnumTypeConverter))]
            [PropertyOrder(2)]
            [ReadOnly(true)]
            public BaudRate bPS { get; set; } = BaudRate.baud_9600;
            public bool ShouldSerializebPS()
            {
                return false;
            }
            [MyCategory("String468")]
            [MyDisplayName("String471")]
            [TypeConverter(typeof(EnumTypeConverter))]
            [PropertyOrder(3)]
            [ReadOnly(true)]
            public DataBits LenData { get; set; } = DataBits.data_8;
            public bool ShouldSerializeLenData()
            {
                return false;
            }
            /// <summary>
            /// Has no initializer, so parity starts at the zero member, no.
            /// </summary>
            [MyCategory("String468")]
            [MyDisplayName("String472")]
            [TypeConverter(typeof(EnumTypeConverter))]
            [PropertyOrder(4)]
            [ReadOnly(true)]
            public Parity Prty { get; set; }
            public bool ShouldSerializePrty()
            {
                return false;
            }
            /// <summary>
            /// Has no initializer, so it starts at the zero member, stop_1, not at None, which is
            /// -1.
            /// </summary>
            [MyCategory("String468")]
            [MyDisplayName("String441")]
            [TypeConverter(typeof(EnumTypeConverter))]
            [PropertyOrder(5)]
            [ReadOnly(true)]
            public StopBits StopBit { get; set; }
            public bool ShouldSerializeStopBit()
            {
                return false;
            }
            /// <summary>
            /// адрес устройства
            /// </summary>		
            [MyCategory("String468")]
            [MyDisplayName("String440")]
            [PropertyOrder(6)]
            [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.RangeByteAddressValidatationConverter))]
            public int AddressDevice { get; set; }

            public bool ShouldSerializeAddressDevice()
            {
                return false;
            }

            /// <summary>
            /// The combo box lists this object by its ToString text, so this resource string is the
            /// serial entry's label.
            /// </summary>
            public override string ToString()
            {
                return Resources.SerialPort;
            }
        }

        public class SettingsEthernet
        {
            public SettingsEthernet(string deviceIpAddress)
            {
                // A null address is rejected here rather than stored.
                DeviceIpAddress = deviceIpAddress ?? throw new ArgumentNullException(nameof(deviceIpAddress));
            }

            [MyCategory("String468")]
            [MyDisplayName(nameof(Resources.IpAddress))]
            [MyDescription(nameof(Resources.IpAddressConnectionSettingDescription))]
            [TypeConverter(typeof(Owen.ExternalInterfaces.TypeConverters.IPConverter))]
            public string DeviceIpAddress
            {
                get;
                set;
            }

            /// <summary>
            /// This resource string is the Ethernet entry's label in the combo box.
            /// </summary>
            public override string ToString()
            {
                return Resources.EthernetOrWiFi;
            }
        }

        /// <summary>
        /// Скорость серийного порта
        /// </summary>
        public enum BaudRate
        {
            /// <summary>
            /// None is marked Browsable(false); every other member's number is the rate itself,
            /// which the Convert.ToInt32 call in buttonOK_Click depends on.
            /// </summary>
            [Description("")]
            [Browsable(false)]
            None = 0,
            [Description("2400")]
            baud_2400 = 2400,
            [Description("4800")]
            baud_4800 = 4800,
            [Description("9600")]
            baud_9600 = 9600,
            [Description("14400")]
            baud_14400 = 14400,
            [Description("19200")]
            baud_19200 = 19200,
            [Description("28800")]
            baud_28800 = 28800,
            [Description("38400")]
            baud_38400 = 38400,
            [Description("57600")]
            baud_57600 = 57600,
            [Description("115200")]
            baud_115200 = 115200
        }

        /// <summary>
        /// Длина слова, определяющие размер протокола обмена
        /// </summary>
        public enum DataBits
        {
            /// <summary>
            /// 7 бит
            /// </summary>
            [Description("7")]
            data_7 = 7,
            /// <summary>
            /// 8 бит
            /// </summary>
            [Description("8")]
            data_8 = 8
        }

        /// <summary>
        /// Контроль чётности 
        /// </summary>
        public enum Parity
        {
            /// <summary>
            /// нет
            /// </summary>
            [MyDescription("String419")]
            no = 0,
            /// <summary>
            /// четный
            /// </summary>
            [MyDescription("String466")]
            even = 2,
            /// <summary>
            /// нечетный
            /// </summary>
            [MyDescription("String467")]
            odd = 1,
        }

        /// <summary>
        /// Values are -1, 0, 1 and 2; None and stop_15 carry Browsable(false), which leaves 1 and 2
        /// stop bits as the members marked visible.
        /// </summary>
        public enum StopBits
        {
            [Browsable(false)]
            [MyDescription("String419")]
            None = -1,
            /// <summary>
            /// 1 бит
            /// </summary>
            [Description("1")]
            stop_1 = 0,
            [Browsable(false)]
            [Description("1.5")]
            stop_15 = 1,
            /// <summary>
            /// 2 бита
            /// </summary>
            [Description("2")]
            stop_2 = 2
        }

        #endregion

    }
}
