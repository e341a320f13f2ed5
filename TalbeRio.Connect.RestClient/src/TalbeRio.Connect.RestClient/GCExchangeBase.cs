/*
 * Empty base class that GCExchange derives from; it adds no state or behaviour.
 */
using TalbeRio.Connect.RestClient.Handlers;
using TalbeRio.Connect.RestClient.Operation;
namespace TalbeRio.Connect.RestClient
{
    public class GCExchangeBase
    {
        public GCExchangeBase(){}
    }
}
