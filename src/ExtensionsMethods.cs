/*
 * Extension helpers for the relay diagram editor, plus the VersionSchema data type. They flatten
 * model-info and control trees, start delayed tasks, retype value properties, check macros for
 * self-inclusion, rewire connectors between ports and measure node lists. The public
 * CheckMacroRecursion seeds a chain of document names and hands it to a private overload that
 * walks nested macros, and GenerateRecursionMessage turns the chain into the error text.
 * RecreateConnection picks a factory through GetConnectorFactory and extends the old path with
 * ProlongConnectorToPorts before creating the new connector.
 */
using Nevron.Diagram;
using Nevron.Dom;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using Owen.ProgrammableRelay;
using ProgramRelayFBD.Macroes;
using ProgramRelayFBD.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DomainContainersVer2 = ProgramRelayFBD.DomainLayer.ContainersVer2;
using ContainersVer2System = Owen.ProgrammableRelay.ContainersVer2.ContainersVer2System;
using ContainerDescription = Owen.ProgrammableRelay.Containers.ContainerDescription;
using IMacroDocument = ProgramRelayFBD.DomainLayer.Interfaces.IMacroDocument;
using IValueProperty = ProgramRelayFBD.DomainLayer.Interfaces.IValueProperty;
using MissingMacroTemplateException = ProgramRelayFBD.DomainLayer.MissingMacroTemplateException;
using ObsoleteMacroException = ProgramRelayFBD.DomainLayer.ObsoleteMacroException;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;
using Timer = System.Threading.Timer;
using IConnectorFactory = ProgramRelayFBD.DomainLayer.Interfaces.IConnectorFactory;


namespace ProgramRelayFBD
{
    static partial class ExtensionMethods
    {
        /// <summary>
        /// Depth-first pre-order flattening: each model info is yielded before all of its
        /// descendants, recursing through GetModelChildren lazily as the caller enumerates.
        /// </summary>
        internal static IEnumerable<IModelInfo> GetAllModelInfos(this IEnumerable<IModelInfo> collection)
        {
            foreach (IModelInfo modelInfo in collection)
            {
                yield return modelInfo;
                foreach (IModelInfo c in modelInfo.GetModelChildren().GetAllModelInfos())
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Returns a task that has not been started; after delay milliseconds a one-shot timer
        /// (period Timeout.Infinite) starts it on the given scheduler, so awaiting it finishes only
        /// after callback has run there.
        /// </summary>
        internal static Task Delay(this TaskScheduler scheduler, int delay, Action callback)
        {
            Task task = new Task(callback);
            // Declared as null first so the timer's own callback can capture the variable and
            // dispose the timer when it fires.
            Timer timer = null;
            timer = new Timer(a =>
            {
                // ObjectDisposedException from disposing the timer or starting the task is
                // swallowed, and the task is then left unstarted.
                try
                {
                    timer.Dispose();
                    task.Start(scheduler);
                }
                catch (ObjectDisposedException) { }
            }, null, delay, Timeout.Infinite);
            return task;
        }

        /// <summary>
        /// Restyles only connectors whose stroke is missing or whose current or default stroke
        /// colour differs from the colour for lineType; already matching ones keep their style
        /// objects.
        /// </summary>
        internal static void SetStrokeColorFromVariableType(this IEnumerable<Connector.NMyStyle> styles, VariableType lineType)
        {
            Color color = NativeMethods.GetColorFromVariableType(lineType);
            foreach (Connector.NMyStyle p in styles.Select(item => new { item, strokeStyle = item.StrokeStyle })
                .Where(a => a.strokeStyle == null || !Equals(a.strokeStyle.Color, color) || !Equals(a.item.DefaultStrokeStyle.Color, color))
                .Select(a => a.item))
            {
                // One new style instance is shared by the current and default stroke of the same
                // connector, so both hold the same colour afterwards.
                NStrokeStyle style = new NStrokeStyle(color);
                p.StrokeStyle = style;
                p.DefaultStrokeStyle = style;
            }
        }

        /// <summary>
        /// Resets MinValue and MaxValue for the target type and converts Value into it; getMaximum,
        /// when given, replaces the type's natural upper limit for Uint32, Uint16 and Float.
        /// </summary>
        public static void ConvertToNewType(this IValueProperty value, VariableType type, Func<VariableType, object>? getMaximum = null)
        {
            // Converts g and clamps it only from above: a converted value greater than maxValue
            // becomes maxValue, for example a Uint32 limit of 1000u turns a converted 1500u into
            // 1000u. Values that are not IComparable pass through unclamped.
            object? ConvertByVariableType(object? g, object? maxValue, VariableType variableType)
            {
                object? f = VariableValueConverter.Instance.ConvertTo(g, variableType);

                if (maxValue != null)
                {
                    if ((f as IComparable)?.CompareTo(maxValue) > 0)
                    {
                        f = maxValue;
                    }
                }

                return f;
            }

            switch (type)
            {
                // Bool is stored within the unsigned range 0..1, and getMaximum is not consulted.
                case VariableType.Bool:

                    value.MinValue = 0u;
                    value.MaxValue = 1u;
                    value.Value = VariableValueConverter.Instance.ConvertTo(value.Value, VariableType.Bool);

                    return;

                case VariableType.Uint32:
                    value.MinValue = 0u;
                    value.MaxValue = getMaximum?.Invoke(type) ?? uint.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);

                    return;

                case VariableType.Uint16:

                    value.MinValue = (ushort)0;
                    value.MaxValue = getMaximum?.Invoke(type) ?? ushort.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);

                    return;

                case VariableType.Float:

                    value.MinValue = float.MinValue;
                    value.MaxValue = getMaximum?.Invoke(type) ?? float.MaxValue;
                    value.Value = ConvertByVariableType(value.Value, value.MaxValue, type);

                    return;

                // String has no range, so both limits are cleared and the value becomes its text
                // form; Value must be non-null here.
                case VariableType.String:
                    value.MinValue = null;
                    value.MaxValue = null;
                    value.Value = value.Value.ToString()!;
                    return;

                // Any other variable type is rejected with NotSupportedException before any
                // property is changed.
                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Depth-first pre-order walk over the whole control tree: each control comes before the
        /// controls nested inside it.
        /// </summary>
        public static IEnumerable<Control> GetAllChildren(this Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                yield return control;
                foreach (Control c in control.Controls.GetAllChildren())
                {
                    yield return c;
                }
            }
        }

        /// <summary>
        /// Rethrows the task's AggregateException as is, without unwrapping; a task that has not
        /// faulted leaves this a no-op.
        /// </summary>
        public static void ThrowIfHasException(this Task task)
        {
            if (task.Exception is { } exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Fills a missing Name with its dictionary key, changing the items in place, and returns
        /// the same dictionary so calls can be chained.
        /// </summary>
        public static Dictionary<string, ArrayProperty.PropertyItem> InitializeNullNames(
            this Dictionary<string, ArrayProperty.PropertyItem> items)
        {
            foreach (var item in items.Where(item => item.Value.Name == null))
            {
                item.Value.Name = item.Key;
            }
            return items;
        }

        /// <summary>
        /// Проверяет макросы на рекурсию
        /// </summary>
        /// <param name="document"></param>
        public static void CheckMacroRecursion(this Macro document)
        {
            // The chain starts with the root document; its names later form the text of the
            // recursion error.
            List<(Guid id, string documentName)> ids = new List<(Guid id, string documentName)>
            {
                (document.UniqueId, document.DocumentName)
            };

            // Each macro placed directly on the root's active layer is searched for a path that
            // leads back to the root.
            foreach (ElementMacro elementMacro in document.ActiveLayer.Nodes.OfType<ElementMacro>())
            {
                CheckMacroRecursion(elementMacro.MacroDocument, document, ids);
            }
        }

        /// <summary>
        /// Recursively descends into childDocument's macros, extending a copy of the chain at each
        /// level so sibling branches do not share entries. It throws as soon as any nested macro
        /// refers to the verified document's UniqueId. Example: root A contains B and B contains A,
        /// so the chain A, B is reported.
        /// </summary>
        private static void CheckMacroRecursion(IMacroDocument childDocument, IDocument verifiingDocument,
            IEnumerable<(Guid id, string documentName)> ids)
        {
            List<(Guid id, string documentName)> tids = new List<(Guid id, string documentName)>(ids)
            {
                (childDocument.UniqueId, childDocument.DocumentName)
            };

            foreach (ElementMacro elementMacro in childDocument.GetActiveLayerNodes().OfType<ElementMacro>())
            {
                if (elementMacro.UniqueIdMacro.Equals(verifiingDocument.UniqueId))
                {
                    throw new RecursionInfiniteException(
                        GenerateRecursionMessage(tids.Select(i => i.documentName), verifiingDocument.Title),
                        verifiingDocument);
                }

                CheckMacroRecursion(elementMacro.MacroDocument, verifiingDocument, tids);
            }
        }

        /// <summary>
        /// Argument 0 of the format is the first chain name in ToHtml form and argument 1 is the
        /// title. The tail then spells the loop, e.g. for chain A, B: bold String51 "A" Contains
        /// String51 "B" Contains bold String51 "A".
        /// </summary>
        private static string GenerateRecursionMessage(IEnumerable<string> recursionChain, string title)
        {
            StringBuilder message = new StringBuilder();
            List<string> recursionChainList = recursionChain.ToList();

            message.Append(
                string.Format(
                    "<b>{1}.</b>" + "<br/>" +
                    Resources.String475 + Resources.String476 + "<br/>",
                    recursionChainList.First().ToHtml(),
                    title.ToHtml()));

            message.Append($" <b>{Resources.String51} \"{recursionChainList.First()}\"</b> {Resources.Contains} ");

            for (int i = 1; i < recursionChainList.Count; i++)
            {
                message.Append($"{Resources.String51} \"{recursionChainList.ElementAt(i)}\" {Resources.Contains} ");
            }

            message.Append($"<b>{Resources.String51} \"{recursionChainList.First()}\"</b>");

            return message.ToString();
        }

        /// <summary>
        /// Throws a specific exception for the three placeholder document kinds (recursive,
        /// obsolete, missing); any other macro document passes without effect.
        /// </summary>
        public static void Validate(this IMacroDocument document)
        {
            switch (document)
            {
                case DomainLayer.RecursiveMacro:
                    throw new RecursionInfiniteException();

                case DomainLayer.ObsoleteMacro:
                    throw new ObsoleteMacroException(
                        string.Format(Resources.ShouldReplaceModifiedMacro, document.DocumentName));

                case DomainLayer.MissingMacro:
                    throw new MissingMacroTemplateException(
                        string.Format(Resources.FixMissingMacro,
                            document.DocumentName));
            }
        }

        /// <summary>
        /// Gathers the text of every text primitive in the elements and asks
        /// CalculateCommonFontSize for one size, using the block font and a 10 by 10 box.
        /// </summary>
        internal static float GetCommonFontSize(this IEnumerable<Element> elements)
        {
            return elements.SelectMany(item => item.Primitives.Nodes)
                .OfType<NTextPrimitive>()
                .Select(item => item.Text)
                .CalculateCommonFontSize(ElementBlock.FontName, new SizeF(10, 10));
        }

        /// <summary>
        /// Задаёт всем текстам один размер шрифта.
        /// </summary>
        internal static void ChangeFontSize(this IEnumerable<NTextPrimitive> texts, float fontSize)
        {
            foreach (var text in texts)
            {
                text.Style.TextStyle.FontStyle.EmSize = new NLength(fontSize);
            }
        }

        /// <summary>
        /// Выполняет соединение портов между собой
        /// </summary>
        public static void ConnectTo(this NRoutableConnector connector, PortConnection fromPort, PortConnection toPort)
        {
            // Refuses to connect two ports that are already linked.
            if (PortConnection.HasConnection(fromPort, toPort))
            {
                throw new InvalidOperationException();
            }

            // Plug orientation follows the connector's geometry: if its first point lies on
            // fromPort the start plug goes there, otherwise the plugs are swapped so each end
            // attaches to the port it touches.
            bool fromConnect = connector.Points.First().Equals(fromPort.Location);

            connector.StartPlug.Connect(fromConnect ? fromPort : toPort);
            connector.EndPlug.Connect(fromConnect ? toPort : fromPort);
        }

        /// <summary>
        /// Создает точно такую же связь как oldConnector, основываясь на типе oldConnector и расположении oldConnector.
        /// </summary>
        public static NRoutableConnector RecreateConnection(this NRoutableConnector oldConnector, PortConnection startPort,
            PortConnection endPort)
        {
            // FeedBackConnector keeps its own factory, so the rebuilt link has the same kind as
            // the old one.
            IConnectorFactory factory = oldConnector.GetConnectorFactory();

            IList<NPointF> points = oldConnector.Points.ToList();

            // When the old path touches neither port, it is replaced by a right-angled route: down
            // or across from the start to (start X, end Y), then to the end. The corner point
            // appears twice.
            if (!points.Contains(startPort.Location) && !points.Contains(endPort.Location))
            {
                points = new List<NPointF>
                {
                    startPort.Location,
                    new NPointF(startPort.Location.X, endPort.Location.Y),
                    new NPointF(startPort.Location.X, endPort.Location.Y),
                    endPort.Location
                };
            }
            else
            {
                // If the start port is not at either end of the path, the path is assumed to sit
                // on the end port and is extended toward the start port; otherwise it is extended
                // from the start toward the end port.
                points = !points.First().Equals(startPort.Location) && !points.Last().Equals(startPort.Location)
                    ? oldConnector.ProlongConnectorToPorts(endPort, startPort)
                    : oldConnector.ProlongConnectorToPorts(startPort, endPort);
            }

            return factory.Create(points, startPort, endPort, false);
        }

        /// <summary>
        /// Получает самый правильный фабричный метод создания соединений по типу соединения.
        /// </summary>
        public static IConnectorFactory GetConnectorFactory(this NRoutableConnector connector)
        {
            return connector switch
            {
                FeedBackConnector => FeedBackConnector.Factory,
                _ => Connector.Factory
            };
        }

        /// <summary>
        /// Extends the point list so that checkPort becomes an endpoint, given that port is already
        /// one, adding one right-angle corner. Example: points (0,0),(10,0), port at (0,0),
        /// checkPort at (30,20) gives (0,0),(10,0),(10,20),(30,20).
        /// </summary>
        private static IList<NPointF> ProlongConnectorToPorts(this NRoutableConnector connector, NShapePoint port, NShapePoint checkPort)
        {
            List<NPointF> points = connector.Points.ToList();
            NPointF p0 = points.First();
            NPointF pN = points.Last();

            // Nothing to add when checkPort already lies on either end.
            if (p0.Equals(checkPort.Location) || pN.Equals(checkPort.Location))
            {
                return points;
            }

            if (p0.Equals(port.Location))
            {
                points.Add(new NPointF(pN.X, checkPort.Location.Y));
                points.Add(checkPort.Location);
                return points;
            }

            // Port at the last point, so the corner and checkPort are put in front instead,
            // keeping the path running between its two ends.
            if (pN.Equals(port.Location))
            {
                return new NPointF[]
                {
                    checkPort.Location,
                    new NPointF(p0.X, checkPort.Location.Y),
                }.Concat(points).ToList();
            }

            // Throws when neither end of the path lies on port, since no end can be extended.
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Расчитывает BoundingRectangle (областей содержащих все объекты).
        /// </summary>
        /// <param name="nodes">Узлы для которых расчитывает BoundingRectangle.</param>
        public static NRectangleF GetBounds(this NNodeList nodes)
        {
            // Only NModel nodes count; an empty selection yields a zero rectangle at the origin.
            List<NModel> elements = nodes.OfType<NModel>().ToList();
            if (elements.Count == 0) return new NRectangleF(0, 0, 0, 0);

            // The top-left corner comes from the smallest Location and the bottom-right from the
            // largest Bounds edges; models at (0,0) 10x10 and (20,5) 5x5 give the rectangle
            // (0,0,25,10).
            NPointF minPosition = new NPointF(elements.Min(el => el.Location.X), elements.Min(el => el.Location.Y));
            NPointF maxPosition = new NPointF(elements.Max(el => el.Bounds.Right), elements.Max(el => el.Bounds.Bottom));

            return new NRectangleF(minPosition.X, minPosition.Y, maxPosition.X - minPosition.X, maxPosition.Y - minPosition.Y);
        }

        /// <summary>
        /// Counts how often each connector is reported across the listed elements and keeps those
        /// seen at least twice, such as a connector joining two elements of the same list;
        /// connectors leading outside appear once and are dropped.
        /// </summary>
        internal static NNodeList GetInternalConnectors(this NNodeList nodes)
        {
            Dictionary<NRoutableConnector, int> dictionary = new Dictionary<NRoutableConnector, int>();
            foreach (Element element in nodes.OfType<Element>())
            {
                foreach (NRoutableConnector connector in element.GetConnectors(false))
                {
                    if (!dictionary.TryGetValue(connector, out int value))
                    {
                        value = 0;
                    }

                    dictionary[connector] = ++value;
                }
            }

            return dictionary.Where(item => item.Value > 1).Select(item => item.Key).ToNNodeList();
        }

        /// <summary>
        /// Удобная запись операции ИЛИ для ValidationResult
        /// </summary>
        /// <returns>
        /// Возвращается результат не равный <see cref="ValidationResult.Success"/>. Результат <see cref="ValidationResult.Success"/> расценивается как отсутсвие ошибок.
        /// </returns>
        public static ValidationResult Or(this ValidationResult result, ValidationResult other)
        {
            // Returns the first non-success result in a chain such as a.Or(b).Or(c); Success from
            // every part yields Success.
            return result == ValidationResult.Success ? other : result;
        }

        /// <summary>
        /// Each Id is read as a hexadecimal number and compared with the loader version; Find
        /// returns null when none matches, and an Id that is not valid hexadecimal throws during
        /// the search.
        /// </summary>
        public static VersionSchema GetVersionScheme(this List<VersionSchema> versions, ushort loaderDeviceVersion)
        {
            return versions.Find(item => ushort.Parse(item.Id, System.Globalization.NumberStyles.HexNumber) == loaderDeviceVersion);
        }

        public static RuntimeFieldHandle GetFieldHandle(this Type type, string fieldName)
        {
            // Only non-public instance fields are searched; a name that is not found throws
            // InvalidOperationException instead of returning a default handle.
            return (type.GetField(fieldName, BindingFlags.Instance | BindingFlags.NonPublic) ?? throw new InvalidOperationException()).FieldHandle;
        }

        /// <summary>
        /// Ищет <see cref="ContainerDescription"/> по имени <paramref name="containerName"/>. 
        /// </summary>
        /// <param name="devicesFamilies"></param>
        /// <param name="containerName">Имя контейнера.</param>
        /// <returns>Кортеж, содержащий найденное семейство устройств <see cref="ContainersVer2System"/> и описание контейнера <see cref="ContainerDescription"/>.</returns>
        public static (ContainersVer2System? containersVer2System, ContainerDescription? description) FindContainerDescriptionByName(
            this IEnumerable<ContainersVer2System> devicesFamilies, string containerName)
        {
            // Takes the first family whose description lookup returns non-null; with no match
            // FirstOrDefault yields the default (null, null) tuple.
            var result = devicesFamilies
                .Select(item => (item, item.GetContainerDescriptionByName(containerName)))
                .FirstOrDefault(item => item.Item2 != null);

            var (family, description) = result;

            // A (null, null) result means no family knew the name, so the method throws instead of
            // returning it; any returned tuple has both parts set.
            if (family == null && description == null)
            {
                throw new DomainContainersVer2.Exceptions.ContainerDescriptionNotFoundException(containerName);
            }

            return result;
        }

        /// <summary>
        /// Drains the sequence in order into a list; await using disposes the enumerator even when
        /// MoveNextAsync throws.
        /// </summary>
        public static async Task<List<T>> ToListAsync<T>(this IAsyncEnumerable<T> enumerable)
        {
            List<T> list = new List<T>();
            await using IAsyncEnumerator<T> enumerator = enumerable.GetAsyncEnumerator();
            while (await enumerator.MoveNextAsync())
            {
                T current = enumerator.Current;
                list.Add(current);
            }
            return list;
        }

        /// <summary>
        /// Отдает <see cref="Boolean"/> результат проверки Image объектов на равенство.
        /// </summary>
        public static bool IsEqual(this Image image1, Image? image2)
        {
            // A null second image and a size mismatch both give false before any encoding is done.
            if (image2 == null) return false;
            if (image1.Size != image2.Size)
            {
                return false;
            }
            // Both images are turned into bytes by ImageConverter and compared by their SHA-256
            // hashes, so images with the same byte content are treated as equal.
            ImageConverter converter = new ImageConverter();
            try
            {
                byte[] first = (byte[])converter.ConvertTo(image1, typeof(byte[])) ?? throw new InvalidOperationException();
                byte[] second = (byte[])converter.ConvertTo(image2, typeof(byte[])) ?? throw new InvalidOperationException();
                SHA256 s1 = SHA256.Create();
                byte[] h1 = s1.ComputeHash(first);
                byte[] h2 = s1.ComputeHash(second);

                // Both hashes are SHA-256 and so have the same length, so the loop checks every
                // byte.
                for (int i = 0; i < h1.Length && i < h2.Length; i++)
                {
                    if (h1[i] != h2[i]) return false;

                }
            }
            catch (Exception ex)
            {
                // Any failure during conversion or hashing is written to the console and then
                // rethrown unchanged.
                Console.WriteLine(ex);
                throw;
            }

            return true;
        }
    }

    /// <summary>
    /// Pairs a hexadecimal Id string, matched against loader versions by GetVersionScheme, with a
    /// version string.
    /// </summary>
    public class VersionSchema
    {
        string id = null!;
        string version = null!;

        public string Id
        {
            get => id;
            set => id = value;
        }

        public string Version
        {
            get => version;
            set => version = value;
        }

        public VersionSchema()
        {
        }

        public VersionSchema(string id, string version)
        {
            this.id = id;
            this.version = version;
        }

        /// <summary>
        /// Formats as, for example, "Id = 1A, Version = 2.0".
        /// </summary>
        public override string ToString()
        {
            return "Id = " + id + ", Version = " + version;
        }
    }
}
