/*
 * Keeps game-wide on/off switches for rumble, music and sound effects in static fields, plus a
 * serializable class that carries only the rumble and sound-effect flags.
 */
using System;
using FENVOLOR.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;

namespace BRIRIVO
{
    public static class GameSettings
    {
        public static bool isRumbleEnabled = true;
        public static bool isMusicEnabled = true;
        public static bool isSFXEnabled = true;
    }

    [Serializable]
    public class Settings
    {
        public bool isRumbleEnabled { get; set; }
        public bool isSFXEnabled { get; set; }
    }

}
