// Stand-in for the game's own types, which no registry serves: only what the plugin reads or patches.
using TMPro;
using UnityEngine;

public class PlayerSetup : MonoBehaviour
{
    // The value that HideHUD last received, so that the patch can be seen.
    public bool hideReceived;
    public void HideHUD(bool hide) { hideReceived = hide; }
}

public class PauseManager : MonoBehaviour
{
    public static PauseManager Instance;
    public TMP_Text minimalFpsText, minimalPingText, minimalistHealthText, rightGunAmmo, leftGunAmmo;
}

public class HUD : MonoBehaviour
{
    public TMP_Text text;
    public bool ammoRight, ammoReloadRight, ammoLeft, ammoReloadLeft;
}
