using UnityEngine;

/// <summary>
/// Marks a portal's exit. Portal boosters look for it among their stage's pieces, and the tray
/// lights its glow when it is picked up.
/// </summary>
public class Portal : MonoBehaviour
{
}
