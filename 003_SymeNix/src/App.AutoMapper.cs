/*
 * Registers AutoMapper maps between view models, request payloads and service results,
 * reformatting card fields in both directions.
 */
using AutoMapper;
using SymeNix.Features.AgeVerification.Services;
using SymeNix.Features.Dashboard.Tabs.Profile.PaymentDetails;
using SymeNix.Features.Register;
using SymeNix.Models;
using SymeNix.Services.Account;
using Prism.DryIoc;

namespace SymeNix
{
    public partial class App : PrismApplication
    {
        private static void RegisterAutoMapper(IMapperConfigurationExpression cfg)
        {
            cfg.CreateMap<RegistrationDetailsViewModel, CreateAccountPayload>();
            cfg.CreateMap<AgeVerificationAttempt, AgeVerificationAttemptPayload>();
            cfg.CreateMap<GetProfileResult, ProfileViewModel>();
            // Stored expiry digits gain a slash after the month, so 0125 shows as 01/25; strings
            // shorter than two characters make Insert throw.
            cfg.CreateMap<CreditCardDetails, CreditCardViewModel>()
                .ForMember(dest => dest.ExpiryDate, opts => opts.MapFrom(x => x.ExpiryDate.Insert(2, "/")));
            // Reverses the display format: 01/25 becomes 0125 and spaces are stripped from the
            // card number.
            cfg.CreateMap<CreditCardViewModel, CreditCardDetails>()
                .ForMember(dest => dest.ExpiryDate, opts => opts.MapFrom(x => x.ExpiryDate.Replace("/", string.Empty)))
                .ForMember(dest => dest.Number, opts => opts.MapFrom(x => x.Number.Replace(" ", string.Empty)));
        }
    }
}
