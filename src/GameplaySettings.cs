/*
 * Holds the gameplay part of the cloud settings: which models each dome supports, and orbit
 * entries per model. GameSettings deserializes it from stored or fetched JSON, and builds it with
 * the default constructor when no usable copy exists.
 */
using UnityEngine;
using System;

/// <summary>
/// Gameplay settings
/// </summary>
[Serializable]
public class GameplaySettings
{
    /// <summary>
    /// Specification of dome and dinos used in collection
    /// </summary>
    [Serializable]
    public struct DomeSpec
    {
        public string DomeName;
        public string[] SupportedModels;

        /// <summary>
        /// Keeps the given array reference as is, without copying it.
        /// </summary>
        public DomeSpec(string domeName, string[] models)
        {
            this.DomeName = domeName;
            this.SupportedModels = models;
        }
    }

    /// <summary>
    /// Orbit data
    /// </summary>
    [Serializable]
    public struct OrbitSpec
    {
        public OrbitData[] Data;
        public string SupportedModel;
    }

    /// <summary>
    /// Collection of <see cref="DomeSpec"/>
    /// </summary>
    public DomeSpec[] Domes;

    /// <summary>
    /// Collection of <see cref="OrbitSpec"/>
    /// </summary>
    public OrbitSpec[] Orbits;

    /// <summary>
    /// Construct default instance
    /// </summary>
    public GameplaySettings()
    {
        // One list of 19 model names, shared by the first four domes.
        string[] someDinos = new string[]
        {
            "Catapult",
            "Ballista",
            "CatapultL1",
            "Chopper2",
            "ClassicCar",
            "RevellStuG40AusfG",
            "RevellTigerIIAusfB",
            "RevellT34",
            "RevellPzKpfwPantherAusfG",
            "DinoTyranosaurus2",
            "DinoStegosaurus",
            "DinoTriceratops",
            "RevellMesserschmittBf109G-6",
            "RevellSpitfireMkIXCXVI",
            "RevellMustangp51mk3",
            "Fokker",
            "Hammer",
            "PillarLifter", 
            "WaterSaw"
        };

        // Five default domes. The first four hold the same array instance, so changing an entry
        // through one of them changes it for all four; the fifth supports a single model.
        Domes = new DomeSpec[]
        {
            new DomeSpec("skydome_01", someDinos),
            new DomeSpec("skydome_02", someDinos),
            new DomeSpec("skydome_03", someDinos),
            new DomeSpec("skydome_04", someDinos),
            new DomeSpec("skydome_05", new string[] { "RevellPirateShip" })
        };

        // Empty rather than null, so callers can loop over Orbits without a null check.
        Orbits = new OrbitSpec[0];
    }
}
