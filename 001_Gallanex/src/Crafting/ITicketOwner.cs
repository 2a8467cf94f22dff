/*
 * A settlement callback for a Ticket, with consumed reporting whether it was consumed.
 */
namespace Gallanex.Crafting
{
    internal interface ITicketOwner
    {
        void Settle(Ticket ticket, bool consumed);
    }
}
