/*
 * Maps a Model to the achievement earned for it, matching on the model's asset bundle package
 * name, or on the model's own name when that package name is empty. The match is an exact,
 * case-sensitive string switch, so a lookup key must be spelled here exactly as it arrives. The
 * result is reported through an out parameter plus a bool. Callers must test the bool, because the
 * out value is filled even when no key matches. Numbers in the case comments run 00 to 43 and line
 * up with the order in which GameAchievementsNames numbers the same achievements.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameAchievementsModels
{
    private static Dictionary<string, int> mNames;

    /// <summary>
    /// Returns true and sets achievementId when searchName equals one of the listed keys. Otherwise
    /// it returns false and achievementId keeps its preset value. The model, its AssetBundleInfo
    /// and the PackageName string must be non-null, since PackageName.Length is read before any
    /// check.
    /// </summary>
    public static bool GetAchievementIdFromModel(Model model, out E_AchievementID achievementId)
    {
        bool found = true;

        // An out parameter must be assigned on every path, so a value is preset here. SportsCar is
        // also a real result ("DodgeViper_prefab"), so only the returned bool tells a match apart
        // from a miss.
        achievementId = E_AchievementID.SportsCar;

        // A non-empty package name wins over the model name. For example, PackageName "" with
        // model.name "Drill" searches "Drill" and yields BoringMachine. PackageName "Turtle"
        // searches "Turtle" whatever model.name holds.
        string searchName = (model.AssetBundleInfo.PackageName.Length > 0) ? model.AssetBundleInfo.PackageName : model.name;

        // Keys are compared whole and case-sensitively, so "drill" or "Drill " falls through to
        // default.
        switch (searchName)
        {
            case "PaddleBoat":                  // 00 BOAT
                achievementId = E_AchievementID.PaddleBoat;
                break;
            case "Drill":                       // 01 BORING_MACHINE
                achievementId = E_AchievementID.BoringMachine;
                break;
            case "AlternateRotation":           // 02 ALTERNATE_ROTATION
                achievementId = E_AchievementID.AlternateRotation;
                break;
            // "CatapultL1" gives Catapult, while the plain key "Catapult" further down gives
            // CatapultBow. The two must not be swapped.
            case "CatapultL1":                  // 03 CATAPULT
                achievementId = E_AchievementID.Catapult;
                break;
            case "Hammer":                      // 04 HAMMER
                achievementId = E_AchievementID.Hammer;
                break;
            case "LanternSystem":               // 05 LANTERN_SYSTEM
                achievementId = E_AchievementID.LanternSystem;
                break;
            case "MirrorGrinding":              // 06 MIRROR_GRINDER
                achievementId = E_AchievementID.MirrorGrinder;
                break;
            case "MirrorPolishingMachine":      // 07 POLISHING_MACHINE
                achievementId = E_AchievementID.PolishingMachine;
                break;
            case "PillarLifter":                // 08 PILLAR_LIFTER
                achievementId = E_AchievementID.PillarLifter;
                break;
            case "ReciprocatingMotion":         // 09 RECIPROCATING_MOTION
                achievementId = E_AchievementID.ReciprocatingMotion;
                break;
            case "WaterSaw":                    // 10 WATER_SAW
                achievementId = E_AchievementID.WaterSaw;
                break;
            case "Ballista":                    // 11 BALLISTA
                achievementId = E_AchievementID.Ballista;
                break;
            // This key is a prefix of "CatapultL1", but whole-string matching keeps the two apart.
            case "Catapult":                    // 12 CATAPULT_BOW
                achievementId = E_AchievementID.CatapultBow;
                break;
            case "Chopper":                     // 13 CHOPPER_BLACK_JADE
                achievementId = E_AchievementID.ChopperBlackJade;
                break;
            case "Chopper2":                    // 14 CHOPPER_BRIMSTONE_BEAUTY
                achievementId = E_AchievementID.ChopperBrimstoneBeauty;
                break;
            // This key yields the same value as the preset above, so any change to the preset must
            // keep that in mind.
            case "DodgeViper_prefab":           // 15 SPORTS_CAR
                achievementId = E_AchievementID.SportsCar;
                break;
            case "Turtle":                      // 16 TURTLE_SUBMARINE
                achievementId = E_AchievementID.TurtleSubmarine;
                break;
            case "Trevithick":                  // 17 TREVITHICK
                achievementId = E_AchievementID.Trevithick;
                break;
            case "Colt1911":                    // 18 COLT1911
                achievementId = E_AchievementID.Colt1911;
                break;
            case "M4A1":                        // 19 M4A1
                achievementId = E_AchievementID.M4A1;
                break;
            case "SW_53":                       // 20 SW_MODEL_53
                achievementId = E_AchievementID.SWModel53;
                break;
            case "RevellSlingsterDragster":     // 21 SLINGSTER_DRAGSTER
                achievementId = E_AchievementID.SlingsterDragster;
                break;
            // The hyphen in "Bf109G-6" is part of the key and must stay.
            case "RevellMesserschmittBf109G-6": // 22 MESSERSCHMITT_BF109_G6
                achievementId = E_AchievementID.MesserschmittBf109G6;
                break;
            case "RevellStuG40AusfG":           // 23 STUG_40_AUSF_G
                achievementId = E_AchievementID.StuG40AusfG;
                break;
            case "RevellPzKpfwPantherAusfG":    // 24 PZKPFW_PANTHER_AUSF_G
                achievementId = E_AchievementID.PzKpfwPantherAusfG;
                break;
            case "RevellSpitfireMkIXCXVI":      // 25 SUPERMARINE_SPITFIRE_MK_IX_CXVI
                achievementId = E_AchievementID.SupermarineSpitfireMkIXCXVI;
                break;
            case "RevellPirateShip":            // 26 PIRATE_SHIP
                achievementId = E_AchievementID.PirateShip;
                break;
            case "Stirling":                    // 27 STIRLING_ENGINE
                achievementId = E_AchievementID.StirlingEngine;
                break;
            case "BeamEngine":                  // 28 BEAMENGINE
                achievementId = E_AchievementID.BeamEngine;
                break;
            case "DinoTyranosaurus2":           // 29 TYRANNOSAURUS_REX
                achievementId = E_AchievementID.TyrannosaurusRex;
                break;
            case "DinoTriceratops":             // 30 TRICERATOPS
                achievementId = E_AchievementID.Triceratops;
                break;
            case "DinoStegosaurus":             // 31 STEGOSAURUS
                achievementId = E_AchievementID.Stegosaurus;
                break;
            case "SpaceStationMir":             // 32 SPACE_STATION_MIR
                achievementId = E_AchievementID.SpaceStationMir;
                break;
            case "ClassicCar":                  // 33 CLASSIC_CAR
                achievementId = E_AchievementID.ClassicCar;
                break;
            case "Bismarck":                    // 34 BISMARCK
                achievementId = E_AchievementID.Bismarck;
                break;
            case "RevellMustangp51mk3":         // 35 P51CMUSTANGMKIII
                achievementId = E_AchievementID.P51CMustangMkIII;
                break;
            // This key extends "RevellSlingsterDragster" with a suffix, and it maps to a different
            // achievement, CoupeDragster. Exact matching sends each name only to its own case.
            case "RevellSlingsterDragster_HodRot": // 36 COUPE_DRAGSTER
                achievementId = E_AchievementID.CoupeDragster;
                break;
            case "RevellTigerIIAusfB":          // 37 TIGER_II_AUSF_B
                achievementId = E_AchievementID.TigerIIAusfB;
                break;
            case "ScaniaCrane":                 // 38 CRANE_TRAILER
                achievementId = E_AchievementID.CraneTrailer;
                break;
            case "SportsMoto":                  // 39 HONDA_CBR
                achievementId = E_AchievementID.HondaCBR;
                break;
            case "ScaniaFire":                  // 40 FIRE_TRUCK
                achievementId = E_AchievementID.FireTruck;
                break;
            case "Fokker":                      // 41 FOKKER_DR_I
                achievementId = E_AchievementID.FokkerDrI;
                break;
            case "Garbage_truck":               // 42 GARBAGE_TRUCK
                achievementId = E_AchievementID.GarbageTruck;
                break;
            case "Excavator":                   // 43 EXCAVATOR
                achievementId = E_AchievementID.Excavator;
                break;
            // An unknown name reports false and leaves achievementId as SportsCar.
            default:
                found = false;
                break;
        }

        return found;
    }
}
