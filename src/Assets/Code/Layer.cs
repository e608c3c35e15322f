/*
 * Unity layer indices used across the game. 0, 4 and 5 are Unity's built-in Default, Water and UI
 * layers; the rest are project layers from 8 to 22.
 */
using UnityEngine;

namespace Assets.Code {
  static class Layer {
    /// <summary>
    /// These are indices, not masks: the mask for BODY is 1 &lt;&lt; 9.
    /// </summary>
    public const int DEFAULT = 0;
    public const int UI = 5;
    public const int WATER = 4;
    public const int WHEEL = 8;
    public const int BODY = 9;
    public const int MENU = 10;
    public const int BRIDGE = 11;
    public const int CARGO = 12;
    public const int FLOATER = 13;
    public const int BIKER = 14;
    public const int BIKER_CAGE = 15;
    public const int ENEMY = 16;
    public const int ENEMY_WHEEL = 17;
    public const int TERRAIN = 18;
    public const int BACKGROUND = 19;
    public const int COIN = 20;
    public const int PROP = 21;
    public const int OBSTACLE_FOR_ENEMY = 22;
  }
}
