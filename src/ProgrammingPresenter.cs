/*
 * Drives a modal progress view while a background task opens the device port, writes the
 * configuration, sends a load command, and then streams a binary file to the device as
 * length-prefixed records. ShowView subscribes OnViewLoad and then shows the dialog. The load
 * event starts the upload, and its continuation reports a final message and closes the view after
 * scheduler.Delay, storing the outcome. The caller gets Abort unless the file was sent to its end,
 * and then calls ThrowIfHasException to rethrow a stored cancellation or error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using ProgramRelayFBD.MVP;
using Owen.ExternalInterfaces;
using Owen.ExternalInterfaces.Interfaces;
using AQteck.TransportLevel;

namespace ProgramRelayFBD
{
    /// <summary>
    /// Представляет кодирующий объект для <see cref="IProgrammingView"/>.
    /// </summary>
    public sealed class ProgrammingPresenter : BasePresenter<IProgrammingView>
    {
        #region Fields
        private readonly IDeviceLoader _configurationLoader;
        private readonly IDeviceCommunication _deviceCommunication;
        private readonly Stream _stream;

        /// <summary>
        /// This is set only when reading reaches the end of the stream, that is, after every record
        /// was acknowledged.
        /// </summary>
        private bool _successfull;
        private Exception _exception;

        /// <summary>
        /// The context is captured at construction, so the presenter must be created on the UI
        /// thread for the progress posts to reach it.
        /// </summary>
        private readonly SynchronizationContext _syncContext = SynchronizationContext.Current;
        #endregion

        #region Constructors
        /// <summary>
        /// Представляет конструктор класса.
        /// </summary>
        /// <param name="view">Интерфейс представления.</param>
        /// <param name="configurationLoader">Загрузчик данных в УСТРОЙСТВО.</param>
        /// <param name="deviceCommunication">Коммуникатор УСТРОЙСТВА.</param>
        /// <param name="stream">Поток исполняемого файла.</param>
        public ProgrammingPresenter(IProgrammingView view,
            IDeviceLoader configurationLoader, IDeviceCommunication deviceCommunication, Stream stream)
            : base(view)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            this._configurationLoader = configurationLoader
                ?? throw new ArgumentNullException("configurationLoader");
            this._deviceCommunication = deviceCommunication;
            this._stream = stream
                ?? throw new ArgumentNullException("stream");
        }
        #endregion

        #region Methods

        internal DialogResult ShowView(IWin32Window owner)
        {
            // The handler is subscribed before ShowDialog so the upload starts on load; ShowDialog
            // then blocks until the continuation closes the view.
            this._view.SubscribeToLoadEvent(OnViewLoad);

            var dialogResult = _view.ShowDialog(owner);
            if (!_successfull)
                dialogResult = DialogResult.Abort;

            return dialogResult;
        }

        private Task ProgrammingAsync()
        {
            int valueProgress = 0;
            var cts = _view.CancellationToken;
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;

            // Passing the view's token means a cancellation thrown inside marks the task Canceled
            // rather than Faulted.
            return Task.Factory.StartNew(() =>
            {
                //лямбда выражение (замыкание) не наследуют ранее установленный язык,
                //поэтому явно его внедряем:
                Thread.CurrentThread.CurrentCulture = culture;
                Thread.CurrentThread.CurrentUICulture = culture;

                try
                {
                    //Open port
                    _deviceCommunication.OpenPort();

                    //Configurate data
                    _configurationLoader.WriteConfiguration(
                        ref valueProgress, _deviceCommunication, _view.CancellationToken);

                    //Load file
                    _deviceCommunication.SendLoadCmd(false);

                    // The stream is rewound so that a partly read stream is sent from its start.
                    if (_stream.Position > 0) _stream.Position = 0;
                    
                    var file = new BinaryReader(_stream);
                    
                    // The loop ends only by an exception: end of stream in ReadUInt32 counts as
                    // success, while cancellation or a failed send stops with an error.
                    while(true)
                    {
                        cts.ThrowIfCancellationRequested();

                        // Each record is a 4-byte little-endian length followed by that many
                        // bytes; for example, 08 00 00 00 is followed by eight data bytes.
                        uint size = file.ReadUInt32();
                        var data = new List<byte>(file.ReadBytes((int)size));

                        // Progress is the configuration share plus the file position as a
                        // percentage; for example, 40 plus position 512 of 2048 gives 65. Post
                        // does not wait for the UI.
                        _syncContext.Post(_ =>
                            SetProgressValue(
                                valueProgress +
                                    (int)((float)file.BaseStream.Position * 100 / file.BaseStream.Length),
                                Properties.Resources.String464),
                            null);

                        var sendData = LoaderProtocol.Encode(data).ToArray();

                        // Конечное работоспособное количество запросов - 3.
                        for (int i = 0; i < 3; i++)
                        {
                            byte[] recvData;
                            // A failed transmit on attempts 0 and 1 resends the same bytes, and a
                            // failure on attempt 2 aborts the upload.
                            if (_deviceCommunication.Transmit(sendData, out recvData, 0x55))
                            {
                                try
                                {
                                    // A decoded reply ends the retries. A protocol error is not
                                    // retried: the versions are checked and the upload then stops.
                                    LoaderProtocol.Decode(recvData);
                                    break;
                                }
                                catch (LoaderProtocolException ex)
                                {
                                    _deviceCommunication.CheckLoaderDeviceVersions(
                                        ex.LoaderDeviceVersion, ex.LoaderVersion);

                                    throw new InvalidOperationException(Properties.Resources.String288);
                                }
                            }
                            else if (i == 2)
                            {
                                throw new InvalidOperationException(Properties.Resources.String465);
                            }
                        }
                    }
                }
                catch (EndOfStreamException)
                {
                    _successfull = true;
                }
                finally
                {
                    // The port is released on success, error and cancellation alike.
                    _deviceCommunication.TryClosePort();
                }
            }, _view.CancellationToken, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private void OnViewLoad(object sender, EventArgs eventArgs)
        {
            TaskScheduler scheduler = TaskScheduler.FromCurrentSynchronizationContext();

            ProgrammingAsync()
                .ContinueWith(t =>
                {
                    SetProgressValue(-1, Properties.Resources.String657);

                    TaskStatus status = t.Status;

                    scheduler.Delay(5000, () =>
                    {
                        switch (status)
                        {
                            case TaskStatus.Canceled:
                                _exception = new OperationCanceledException();
                                System.Diagnostics.Trace.WriteLine("Операция отменена.");
                                break;
                            case TaskStatus.Faulted:
                                // A fault arrives as an AggregateException, and flattening it and
                                // taking the base exception stores the innermost cause.
                                this._exception = t.Exception?.Flatten().GetBaseException();
                                break;
                            case TaskStatus.RanToCompletion:
                                this._exception = null;
                                break;
                        }
                        // The view is closed with None, and ShowView replaces that with Abort
                        // unless the upload succeeded.
                        _view.Close(DialogResult.None);
                    });
                },
                    CancellationToken.None,
                    TaskContinuationOptions.None,
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void SetProgressValue(int value, string message)
        {
            _view.SetProgressValue(value, message);
        }

        internal void ThrowIfHasException()
        {
            if (_exception != null)
                throw _exception;
        }
        #endregion
    }
}
