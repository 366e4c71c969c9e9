/*
 * Declares the handler type that turns one client message into a reply object.
 */
using LANVERIX.ServerMessages;

namespace LANVERIX.Server.Servers
{
    public delegate object ResponderCallback(ServerMessageFromClient message);
}
