/*
 * Sets up AutoMapper maps between service-layer models: keyword search records become
 * bibliographic records, and ephemeral holds become holds. The constructor runs Init, which
 * registers both maps. The nested resolver turns the record's requestability text into the enum.
 */
using AutoMapper;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;

namespace Innovative.MyLibrary.Services.Mapper.Profiles
{
	public class ServiceToServiceProfile : AutoMapper.Profile
	{
		public ServiceToServiceProfile()
		{
			Init();
		}

		private void Init()
		{
			CreateMap<KeywordSearchRecord, BibliographicRecord>()
				.ForMember(dest => dest.RequestabilityType,
					x => x.MapFrom<RequestabilityTypeValueResolver>());

			// Vendor fields are emptied, status is fixed to "Processing" and IsEphemeral is set,
			// whatever the source holds.
			CreateMap<EphemeralHold, Hold>()
				.ForMember(dest => dest.VendorItemId, option => option.MapFrom(source => string.Empty))
				.ForMember(dest => dest.VendorName, option => option.MapFrom(source => string.Empty))
				.ForMember(dest => dest.Status, option => option.MapFrom(source => new StatusApiModel {Code="y", Name = "Processing"}))
				.ForMember(dest => dest.PickupLocation, option => option.MapFrom(source => new PickupLocationApiModel{Code = source.Location.Code, Name = source.Location.Name}))
				.ForMember(dest => dest.HoldDate, option => option.MapFrom(source => source.CreatedDate.ToString()))
				.ForMember(dest => dest.IsEphemeral, option => option.MapFrom(source => true))
				.ForMember(dest => dest.Record, option => option.MapFrom(source => source.RecordNumber));
		}

		public class RequestabilityTypeValueResolver : IValueResolver<KeywordSearchRecord, BibliographicRecord, RequestabilityTypes>
		{
			public RequestabilityTypes Resolve(KeywordSearchRecord source, BibliographicRecord destination,
				RequestabilityTypes destMember, ResolutionContext context)
			{
				// Matching is exact and case-sensitive, so "Physical" or a null value matches no
				// case.
				switch (source.RequestabilityType)
				{
					case "etitle":
						return RequestabilityTypes.ETitle;
					case "elink":
						return RequestabilityTypes.ELink;
					case "physical":
						return RequestabilityTypes.Physical;
				}

				// Any unrecognised or null text maps to None.
				return RequestabilityTypes.None;
			}
		}
	}
}
