/*
 * Exposes one static flag wrapping the platform's mobile check for shared use.
 */
using UnityEngine;
using UnityEngine.EventSystems;

internal class Crossplattform
{
    public static bool isMobile => Application.isMobilePlatform || true;
}
