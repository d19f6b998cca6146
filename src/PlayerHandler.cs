/*
 * Holds the current Player. Init seeds it from the stored auth player id. When that id is empty,
 * Init queues POST /users/authenticate with the install id; on the response it saves the auth
 * details and replaces the player with the first hit. Until then the player's objectID is the
 * empty stored id.
 */
using Core.Utils;
using Evrario;
using EvrarioObjects;

public class PlayerHandler : MonoSingleton<PlayerHandler>
{
    public enum ChallengesCompletedSource
    {
        Challenge,
    }

    private Player m_player;

    /// <summary>A first launch registers an anonymous player with the server.</summary>
    protected override void Init()
    {
        AuthDetails auth = SpillzServer.Instance.AuthDetails;
        m_player = new Player { objectID = auth.authPlayerId };
        if (string.IsNullOrEmpty(auth.authPlayerId))
        {
            Request request = new Request { method = "POST", endpoint = "/users/authenticate" };
            request.requestData.args["install_id"] = auth.authInstallId;
            // No failure handler is passed; only a successful response replaces the player.
            SpillzServer.Instance.QueueRequest(request, string.Empty, null, delegate (ResponseObjectHandler response)
            {
                auth.SaveAuth(response);
                SetPlayer(response.GetHitFromIndex<Player>(0));
            }, null, 0L);
        }
    }

    public string GetPlayerID()
    {
        // Reads whichever Player is current, so on a first launch this is empty until
        // authentication answers.
        return m_player.objectID;
    }

    public Player GetPlayer()
    {
        return m_player;
    }

    public void SetPlayer(Player player)
    {
        m_player = player;
    }
}
