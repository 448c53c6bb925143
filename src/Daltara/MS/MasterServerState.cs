/*
 * Connection stages of the master-server link; only names are declared, taking the default values
 * 0 through 9.
 */
namespace Daltara.MS
{
    public enum MasterServerState
    {
        Disconnected,
        Initializing,
        WaitingToBeRegistered,
        Polling,
        ConnectedAsServerWaitForComm,
        ConnectedAsServer,
        Joining,
        WaitingToJoin,
        ConnectedAsClientWaitForComm,
        ConnectedAsClient
    }
}
