// Stand-in for Valheim's Vagon: the cart (a chest riding on it belongs to the cart).
using UnityEngine;

public class Vagon : MonoBehaviour
{
}
