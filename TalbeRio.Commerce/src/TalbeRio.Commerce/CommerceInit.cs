using EPiServer.Framework;
using EPiServer.ServiceLocation;
using Microsoft.Extensions.DependencyInjection;
using TalbeRio.Translation.Common;

namespace TalbeRio.Commerce
{
    /// <summary>
    /// Hands the Commerce side to the CMS add-on, which asks the service locator for an ICommerceAdapter
    /// </summary>
    [InitializableModule]
    public class CommerceInit : IConfigurableModule
    {
        public void ConfigureContainer(ServiceConfigurationContext context)
        {
            // Registered as a singleton, so a single ApiController instance serves every
            // resolution of ICommerceAdapter.
            context.Services.AddSingleton<ICommerceAdapter, ApiController>();
        }
    }
}
