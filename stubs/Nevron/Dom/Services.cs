// Stand-in for the diagram library's service model (Nevron.Dom): services, their manager and providers.
namespace Nevron.Dom
{
    /// <summary>
    /// The state of a service. Each service of the program says "on" by one name (the simulation and online debugging Running,
    /// the search Active, the connector points and modified services Started), and their readers ask by another (the view
    /// Started of the simulation and debugging, a connector Active of the points service, a macro's toolbar ResolveSuccessful
    /// of the modified service): other names of <see cref="Started"/>. Started is the default: a service that never sets its
    /// status is on, and those that must start off set Stopped.
    /// </summary>
    public enum ServiceStatus { Started, Stopped, Paused, Running = Started, Active = Started, ResolveSuccessful = Started }

    /// <summary>Gives a reference of the asked type.</summary>
    public interface INReferenceProvider
    {
        object ProvideReference(Type referenceType);
    }

    /// <summary>A service of a document: it can be started, stopped, paused and resumed.</summary>
    public interface INDocumentService : INReferenceProvider
    {
        string Name { get; set; }

        ServiceStatus Status { get; }

        void Start();

        void Stop();

        void Pause();

        void Resume();

        void Restart();
    }

    /// <summary>A service held by a service manager.</summary>
    public interface INService : INDocumentService
    {
    }

    /// <summary>Finds services by type.</summary>
    public interface INServiceProvider
    {
        INService GetServiceOfType(Type type);
    }

    /// <summary>Holds services and starts, stops, pauses and resumes them together.</summary>
    public class NServiceManager : INServiceProvider
    {
        private readonly List<INService> _services = new List<INService>();

        public IEnumerable<INService> Services => _services;

        public void AddService(INService service)
        {
            if (!_services.Contains(service)) _services.Add(service);
        }

        public void RemoveService(INService service) => _services.Remove(service);

        public INService GetServiceOfType(Type type) => _services.FirstOrDefault(type.IsInstanceOfType);

        public bool ContainsServiceOfType(Type type) => GetServiceOfType(type) != null;

        public virtual void StartAllServices() => _services.ForEach(s => s.Start());

        public virtual void StopAllServices() => _services.ForEach(s => s.Stop());

        public virtual void PauseAllServices() => _services.ForEach(s => s.Pause());

        public virtual void ResumeAllServices() => _services.ForEach(s => s.Resume());

        /// <summary>The object that provides the references the services ask for (the view or document that holds them).</summary>
        public INReferenceProvider ReferenceProvider { get; private set; }

        /// <summary>Sets the object the services get their references from.</summary>
        public void UpdateReferences(INReferenceProvider provider) => ReferenceProvider = provider;
    }

    public enum TransactionResultStatus { Succeeded, Failed, PartiallySucceeded }

    /// <summary>The messages of failed steps of a transaction.</summary>
    public class NErrorLog : List<string>
    {
        public override string ToString() => string.Join(Environment.NewLine, this);
    }

    /// <summary>The result of a transaction on a document.</summary>
    public class NTransactionResult
    {
        public NTransactionResult(string description)
        {
            Description = description;
        }

        public string Description { get; }

        public TransactionResultStatus Status { get; set; }

        public bool Succeeded => Status == TransactionResultStatus.Succeeded;

        public NErrorLog ErrorLog { get; } = new NErrorLog();

        public void LogError(Exception exception) => ErrorLog.Add(exception.Message);

        /// <summary>Takes in another result: its errors are added and a failure fails this one.</summary>
        public void Combine(NTransactionResult other, bool logErrors)
        {
            if (other == null) return;
            if (logErrors || other.Status != TransactionResultStatus.Succeeded) ErrorLog.AddRange(other.ErrorLog);
            if (other.Status == TransactionResultStatus.Failed) Status = Succeeded ? TransactionResultStatus.PartiallySucceeded : Status;
        }
    }
}
