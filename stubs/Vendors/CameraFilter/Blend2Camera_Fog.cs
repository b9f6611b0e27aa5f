// Stand-in for the camera image effect that blends a fog colour over the camera's picture. There is
// no renderer here: the effect keeps the colour it is given and draws nothing.
using UnityEngine;

public class Blend2Camera_Fog : MonoBehaviour
{
    public Color MultiColor = Color.white;
}
