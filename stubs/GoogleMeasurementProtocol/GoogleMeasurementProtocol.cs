// Stand-in for the analytics service client (GoogleMeasurementProtocol): builds the requests and sends nothing.
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;

namespace GoogleMeasurementProtocol
{
    /// <summary>
    /// Makes the requests of one tracking id.
    /// </summary>
    public sealed class GoogleAnalyticsRequestFactory
    {
        public GoogleAnalyticsRequestFactory(string trackingId)
        {
            TrackingId = trackingId;
        }

        public string TrackingId { get; }

        /// <summary>
        /// A request of the hit type ("event", "exception", ...) holding the parameters given.
        /// </summary>
        public IGoogleAnalyticsRequest CreateRequest(string hitType, IEnumerable<Parameter> parameters = null)
        {
            return new GoogleAnalyticsRequest(TrackingId, hitType, parameters);
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters
{
    /// <summary>
    /// One named value of a request.
    /// </summary>
    public abstract class Parameter
    {
        protected Parameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }
}

namespace GoogleMeasurementProtocol.Parameters.EventTracking
{
    public sealed class EventCategory : Parameter
    {
        public EventCategory(string value) : base("ec", value)
        {
        }
    }

    public sealed class EventAction : Parameter
    {
        public EventAction(string value) : base("ea", value)
        {
        }
    }

    public sealed class EventLabel : Parameter
    {
        public EventLabel(string value) : base("el", value)
        {
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters.Exceptions
{
    public sealed class ExceptionDescription : Parameter
    {
        public ExceptionDescription(string value) : base("exd", value)
        {
        }
    }
}

namespace GoogleMeasurementProtocol.Parameters.User
{
    /// <summary>
    /// The anonymous id of the user that the hits belong to.
    /// </summary>
    public sealed class ClientId : Parameter
    {
        public ClientId(string value) : base("cid", value)
        {
        }
    }
}

namespace GoogleMeasurementProtocol.Requests
{
    public interface IGoogleAnalyticsRequest
    {
        List<Parameter> Parameters { get; }

        Task PostAsync(ClientId clientId);
    }

    /// <summary>
    /// A request that is built but never sent: posting completes at once.
    /// </summary>
    internal sealed class GoogleAnalyticsRequest : IGoogleAnalyticsRequest
    {
        public GoogleAnalyticsRequest(string trackingId, string hitType, IEnumerable<Parameter> parameters)
        {
            TrackingId = trackingId;
            HitType = hitType;
            Parameters = parameters?.ToList() ?? new List<Parameter>();
        }

        public string TrackingId { get; }

        public string HitType { get; }

        public List<Parameter> Parameters { get; }

        public Task PostAsync(ClientId clientId)
        {
            return Task.CompletedTask;
        }
    }
}
