using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.SchemeModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using static ProgramRelayFBD.Connector;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Точка подключения
    /// </summary>
    [Serializable]
    public sealed class PortConnection : NPointPort
    {
        /// <summary>
        /// Not serialized, so after deserialization the state is left at its default until
        /// something assigns it again.
        /// </summary>
        [NonSerialized]
        private PortState _portState;

        /// <summary>
        /// Состояние порта.
        /// </summary>
        internal PortState PortState
        {
            get => _portState;
            set => _portState = value;
        }
        /// <summary>
        /// Ид элемента, которому пренадлежит порт.
        /// </summary>
        private Guid guidElement = Guid.Empty;
        private readonly PortType typePort;
        private VariableType typeLine;
        private bool isUnknowPort;

        /// <summary>
        /// Признак плавающего порта.
        /// </summary>
        internal bool IsPortFloating { get => isUnknowPort; init => isUnknowPort = value; }

        /// <summary>
        /// Тип порта.
        /// </summary>
        internal VariableType TypeLine
        {
            get => typeLine;
            set
            {
                // Dword is corrected to Int, so a port given Dword that already holds Int counts
                // as unchanged and the line keeps its colour.
                VariableType correctedType = GetCorrectedVaraibleType(value);
                if (typeLine == correctedType)
                    return;
                typeLine = correctedType;
                OnTypeLineChanged();
            }
        }

        /// <summary>
        /// Уникальный Ид элемента, которому принадлежит порт. Не может быть равен <see cref="Guid.Empty"/>.
        /// </summary>
        internal Guid UniqueIdElement { get => guidElement; set => guidElement = Equals(value, Guid.Empty) ? throw new ArgumentNullException(nameof(value)) : value; }

        /// <summary>
        /// Тип порта.
        /// </summary>
        public PortType TypePort => typePort;

        /// <summary>
        /// Конструктор по умолчанию, для сериализатора
        /// </summary>
        public PortConnection()
        {
        }

        /// <summary>
        /// Создает новый экземпляр класса <see cref="PortConnection"/> на основе указанных параметров.
        /// </summary>
        /// <param name="anchorUniqueId">Уникальный ID типа <see cref="Guid"/>, указывающий на узел соединителя.</param>
        /// <param name="name"> Имя.</param>
        /// <param name="mode">Режим индексации точки подключения, который может быть равным <see cref="PointIndexMode.Normal"/> или <see cref="PointIndexMode.Custom"/>.</param>
        /// <param name="customIndex"> Пользовательский индекс порта. Игнорируется для режима <see cref="PointIndexMode.Normal"/>.  
        ///Каждая точка подключения имеет свой уникальный индекс. Эти индексы называются сетевыми или рабочими индексами. Номер 1 начинается сверху с левой стороны делителя пути узла и продолжается в направлении по часовой стрелки до тех пор, 
        ///пока не будет покрыта окружность.При этом подразумевается, что длина путей одинакова вокруг всего разделителя.
        /// </param>
        /// <param name="type">Тип порта.</param>
        /// <param name="typeLine">Тип соединения.</param>
        public PortConnection(Guid anchorUniqueId, string name, PointIndexMode mode, int customIndex, PortType type, VariableType typeLine)
           : base(anchorUniqueId, mode, customIndex)
        {
            typePort = type;
            Name = name;
            this.typeLine = GetCorrectedVaraibleType(typeLine);
        }

        /// <summary>
        /// Обратный вызов десереализатора.
        /// </summary>
        /// <param name="sc"></param>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext sc)
        {
            // The saved line type is corrected on load (Dword to Int); an
            // unsupported stored value throws NotSupportedException here and fails the load.
            typeLine = GetCorrectedVaraibleType(typeLine);
        }

        /// <summary>
        /// Тип линии изменился.
        /// </summary>
        private void OnTypeLineChanged()
        {
            // Recolouring needs the port to sit in an Element whose primitives hold the line path
            // anchored by AnchorUniqueId; if any link is missing, only the type changes and no
            // colour is applied.
            NLinePath linePath;
            if (ParentNode != null
                && ParentNode.ParentNode is Element element
                && (linePath = element.Primitives.GetChildFromUniqueId(AnchorUniqueId) as NLinePath) != null)
            {
                // A line path without NMyStyle gets a fresh one, so any other style it had is
                // replaced.
                if (linePath.Style is not NMyStyle myStyle)
                    linePath.Style = myStyle = new NMyStyle();
                // One stroke instance is shared by the default and current stroke, so both show
                // the colour of the new type.
                NStrokeStyle strokeStyle = new(NativeMethods.GetColorFromVariableType(typeLine));
                myStyle.DefaultStrokeStyle = strokeStyle;
                myStyle.StrokeStyle = strokeStyle;
            }
        }

        /// <summary>
        /// Сбросить тип плавающего порта в неопределенный.
        /// </summary>
        internal void ResetFloatingPort()
        {
            // Only floating ports are reset, and a port that is already Undefined is skipped so no
            // needless recolour happens.
            if (!isUnknowPort || typeLine == VariableType.Undefined)
                return;

            // The field is written directly rather than through TypeLine, because Undefined needs
            // no correction and the change check has already been made.
            typeLine = VariableType.Undefined;
            OnTypeLineChanged();
        }

        /// <summary>
        /// Сделать порт плавающим.
        /// </summary>
        internal void MakeAsFloating()
        {
            isUnknowPort = true;
        }

        /// <summary>
        /// Сделать порт стаботильным.
        /// </summary>
        internal void MakeAsNonFloating()
        {
            isUnknowPort = false;
        }

        /// <summary>
        /// Переопределенные строковое представление.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return $$"""Shape = {{Shape}}, TypePort = {{typePort}}""";
        }

        /// <summary>
        /// Получить порты, подключенные к данному порту.
        /// </summary>
        /// <returns>Подключенные порты.</returns>
        internal IEnumerable<PortConnection> GetConnectedPort()
        {
            // Plugs is read once and reused in the filter below, so the plugs on this port are
            // compared against one snapshot.
            NNodeList plugs = Plugs;
            if (plugs == null)
                yield break;
            // For each connector plugged into this port, its other plugs are taken (those not on
            // this port), and their inward ports are the ports at the far end.
            foreach (PortConnection c in plugs.Cast<NPlug>()
                .Select(plug => (NRoutableConnector)plug.ParentNode.ParentNode)
                .SelectMany(item => item.Plugs.Nodes.Cast<NPlug>())
                .Where(plug => plugs.IndexOf(plug) < 0)
                .Select(plug => plug.InwardPort)
                .OfType<PortConnection>())
            {
                yield return c;
            }
        }

        /// <summary>
        /// A port that PortIsAvailableSpecification accepts takes any type; otherwise Undefined on
        /// either side matches anything, and e.g. Dword against an Int line passes because Dword is
        /// corrected to Int first.
        /// </summary>
        internal bool IsTypeCompatible(VariableType newType)
        {
            if (PortIsAvailableSpecification.Instance.IsSatisfied(this))
                return true;

            return
                typeLine == VariableType.Undefined
                || newType == VariableType.Undefined
                || typeLine == GetCorrectedVaraibleType(newType);
        }

        /// <summary>
        /// Получить исправленный тип переменной.
        /// </summary>
        /// <param name="variableType">Тип переменной.</param>
        /// <returns><see cref="VariableType"/></returns>
        /// <exception cref="NotSupportedException"></exception>
        private static VariableType GetCorrectedVaraibleType(VariableType variableType)
        {
            // Any VariableType outside these cases throws NotSupportedException, both in the
            // TypeLine setter and on load.
            switch (variableType)
            {
                case VariableType.Int:
                case VariableType.Dword:
                    return VariableType.Int;
                case VariableType.Float:
                    return VariableType.Float;
                case VariableType.Bool:
                    return VariableType.Bool;
                case VariableType.String:
                    return VariableType.String;
                case VariableType.Undefined:
                    return VariableType.Undefined;
                default: throw new NotSupportedException();
            }
        }

        public static bool HasConnection(PortConnection from, PortConnection to)
        {
            return from.GetConnectedPort().Contains(to);
        }

        internal IEnumerable<(NRoutableConnector, NShape, Guid)> GetConnectionData()
        {
            return GetConnectedPort().Select(p => (GetConnector(p), p.Shape, p.UniqueId));
        }

        /// <summary>
        /// Получить связь, через который подключен порт.
        /// </summary>
        /// <param name="connectedPort">Порт фигуры к которому подключен.</param>
        /// <returns><see cref="NRoutableConnector"/></returns>
        internal NRoutableConnector GetConnector(NShapePoint connectedPort)
        {
            // Single throws if no connector joins the two ports, or if more than one does in
            // either direction.
            return GetPluggedConnectors<NStartPlug>().OfType<Connector>()
               .Concat(GetPluggedConnectors<NEndPlug>().OfType<Connector>())
               .ToList()
               .Single(item => item.GetInputPort() == this && item.GetOutputPort() == connectedPort
               || item.GetOutputPort() == this && item.GetInputPort() == connectedPort);
        }

        /// <summary>
        /// Получить подключенные соединители к порту.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        private IEnumerable<NRoutableConnector> GetPluggedConnectors<T>()
           where T : NPlug
        {
            // Plugs is not null-checked here, unlike in GetConnectedPort.
            return Plugs.OfType<T>().Select(p => p.Shape).OfType<NRoutableConnector>();
        }
    }
}
