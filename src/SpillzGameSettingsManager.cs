using Core.Utils;
using Evrario;
using Evrario.Utils;
using Newtonsoft.Json;
using SpillzServerObjects;
using UnityEngine;

/// <summary>
/// Holds the one game settings object: the shipped defaults until the cached or server copy
/// arrives, which replaces them and raises GameSettingsUpdated.
/// </summary>
public class SpillzGameSettingsManager : MonoSingleton<SpillzGameSettingsManager>
{
    private SpillzGameSettings m_settings;

    protected override void Init()
    {
        m_settings = JsonConvert.DeserializeObject<SpillzGameSettings>(Resources.Load<TextAsset>("Server/game-settings").text);
        Request request = new Request { method = "GET", endpoint = "/game-settings", cacheToDisk = true };
        SpillzServer.Instance.QueueRequest(request, string.Empty, null, HandleSettings, HandleSettings, 0L);
    }

    public SpillzGameSettings GetGameSettings()
    {
        return m_settings;
    }

    private void HandleSettings(ResponseObjectHandler response)
    {
        SpillzGameSettings settings = response.GetHitFromIndex<SpillzGameSettings>(0);
        if (settings != null)
        {
            m_settings = settings;
            EvrarioEvents.SendGameSettingsUpdated();
        }
    }
}
