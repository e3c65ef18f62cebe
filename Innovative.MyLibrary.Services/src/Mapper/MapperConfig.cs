/*
 * Registers the two AutoMapper profiles, service-to-service and API-to-service, on a configuration
 * expression supplied by the caller.
 */
using AutoMapper;
using Innovative.MyLibrary.Services.Mapper.Profiles;

namespace Innovative.MyLibrary.Services.Mapper
{
    public static class MapperConfig
    {
        public static void RegisterMaps(IMapperConfigurationExpression config)
        {
            config.AddProfile<ServiceToServiceProfile>();
            config.AddProfile<ApiToServiceProfile>();
        }
    }
}
