/*
 * Plain data holder with six string auto-properties, each settable with no validation or change
 * notification: network name, password, and main and redundant gateways, each with a Previous
 * counterpart.
 */
namespace SolriRex.Entities
{
    public class UserInterfaceData
    {
        public string NetworkName
        {
            get; set;
        }

        public string NetworkPassword
        {
            get; set;
        }

        public string MainGateway
        {
            get; set;
        }

        public string PreviousMainGateway
        {
            get; set;
        }

        public string RedundantGateway
        {
            get; set;
        }

        public string PreviousRedundantGateway
        {
            get; set;
        }
    }
}
