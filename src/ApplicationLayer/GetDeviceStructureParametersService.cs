/*
 * Chooses how a device's parameters are built: elements that also implement
 * IGetDeviceStructureParameters supply their structure parameters, and any other element falls
 * back to its device parameters.
 */
namespace ProgramRelayFBD.ApplicationLayer
{
	using System.Collections.Generic;
	using Owen.ExternalInterfaces;

	internal sealed class GetDeviceStructureParametersService
	{
		public IEnumerable<IParameter> Get(IDynamicElementProperties dynamicElementProperties, IDeviceParameterFactory parameterFactory)
		{
			var service = dynamicElementProperties as IGetDeviceStructureParameters;
			return service is not null
				? service.GetStructureParameters(parameterFactory)
				: dynamicElementProperties.GetDeviceParameters(parameterFactory);
		}
	}
}
