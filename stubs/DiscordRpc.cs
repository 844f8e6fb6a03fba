// The wrapper DiscordController calls (Discord's rich presence C# wrapper), handing the work on to the NuGet package DiscordRichPresence.
using System;
using DiscordRPC;

#pragma warning disable CS0618 // Discriminator
public static class DiscordRpc
{
    private static DiscordRpcClient client;

    public delegate void ReadyCallback(ref DiscordUser connectedUser);

    public struct EventHandlers
    {
        public ReadyCallback readyCallback;
        public Action<int, string> disconnectedCallback, errorCallback;
    }

    public struct DiscordUser
    {
        public string userId, username, discriminator;
    }

    public class RichPresence
    {
        public string state, details, largeImageKey, largeImageText;
        public long startTimestamp;
        public int partySize, partyMax;
    }

    // autoRegister, optionalSteamId: unused. No Discord (OnConnectionFailed): the package retries quietly.
    public static void Initialize(string applicationId, ref EventHandlers handlers, bool autoRegister, string optionalSteamId)
    {
        Shutdown();
        EventHandlers h = handlers;
        client = new DiscordRpcClient(applicationId, -1, null, false, null);
        client.OnReady += (s, e) =>
        {
            var user = new DiscordUser { userId = e.User.ID + "", username = e.User.Username, discriminator = e.User.Discriminator + "" };
            h.readyCallback?.Invoke(ref user);
        };
        client.OnClose += (s, e) => h.disconnectedCallback?.Invoke(e.Code, e.Reason);
        client.OnError += (s, e) => h.errorCallback?.Invoke((int) e.Code, e.Message);
        client.Initialize();
    }

    public static void RunCallbacks()
    {
        try
        {
            client?.Invoke();
        }
        catch (NullReferenceException) // package bug merging an answer with no small image
        {
        }
    }

    public static void UpdatePresence(RichPresence presence)
    {
        // A startTimestamp of 0 still sends a start time (the Unix epoch) in this wrapper, whereas
        // Discord's native library leaves a zero timestamp out.
        client?.SetPresence(new DiscordRPC.RichPresence
        {
            State = presence.state,
            Details = presence.details,
            Timestamps = new Timestamps(DateTimeOffset.FromUnixTimeSeconds(presence.startTimestamp).UtcDateTime),
            Assets = new Assets { LargeImageKey = presence.largeImageKey, LargeImageText = presence.largeImageText },
            Party = new Party { ID = "party", Size = presence.partySize, Max = presence.partyMax } // no ID: not sent
        });
    }

    public static void Shutdown()
    {
        client?.Dispose();
        client = null;
    }
}
