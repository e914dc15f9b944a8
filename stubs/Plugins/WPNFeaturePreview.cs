// Stand-in for the Windows Phone plug-in's WPNFeaturePreview base and its WP8Native namespace.
using UnityEngine;

public class WPNFeaturePreview : MonoBehaviour
{
}

namespace WP8Native
{
    internal static class Placeholder
    {
    }
}
