namespace WelmeLio.Core.Data.Model.Interfaces.Lifetime
{
    //Implement this interface if your using both client-side cache and server-side store, and
    //we want to keep them in sync. In that case, your server and client should each have a
    //constant that they update when a store sync occurs.

    public interface ISyncItem
    {
        //The version of the server, when this object was created.
        ulong? ServerVersion { get; }

        //If you support it, then store this value when pulling data from the server,
        //and when pushing data from the client to the server if you're syncing between
        //client and server.
        int ClientVersion { get; set; }
    }
}
