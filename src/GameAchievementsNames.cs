/*
 * Maps each achievement enum value to a fixed integer, and returns -1 for any value it does not
 * list. The integers are consecutive, 5500 through 5550. The six photo achievements come first,
 * then CompleteFiveDaVinci, then the model achievements in the same order GameAchievementsModels
 * numbers them 00 to 43. A model achievement numbered n there therefore maps to 5507 + n here.
 */
using UnityEngine;

public class GameAchievementsNames
{
    /// <summary>
    /// A plain switch with no table or state behind it, so results never change between calls.
    /// Callers must treat -1 as "no entry", because every value not named in a case, including any
    /// value added to E_AchievementID later, lands in default.
    /// </summary>
    public static int GetAchievementName(E_AchievementID achievementId)
    {
        // -1 is outside the 5500 to 5550 range used below, so it cannot be confused with a real
        // mapping.
        int resId = -1;

        switch (achievementId)
        {
            // The photo-count and photo-share achievements take 5500 to 5505, in that order.
            case E_AchievementID.CreatePhoto:
                resId = 5500;
                break;
            case E_AchievementID.CreateTwentyPhotos:
                resId = 5501;
                break;
            case E_AchievementID.CreateHundredPhotos:
                resId = 5502;
                break;
            case E_AchievementID.SharePhoto:
                resId = 5503;
                break;
            case E_AchievementID.ShareTwentyPhotos:
                resId = 5504;
                break;
            case E_AchievementID.ShareHundredPhotos:
                resId = 5505;
                break;
            // CompleteFiveDaVinci is the only listed achievement that is neither a photo one nor a
            // model one, and it sits between the two groups.
            case E_AchievementID.CompleteFiveDaVinci:
                resId = 5506;
                break;
            // From here on, each value equals 5507 plus the model's number in
            // GameAchievementsModels. PaddleBoat is number 00, so it gets 5507.
            case E_AchievementID.PaddleBoat:
                resId = 5507;
                break;
            case E_AchievementID.BoringMachine:
                resId = 5508;
                break;
            case E_AchievementID.AlternateRotation:
                resId = 5509;
                break;
            case E_AchievementID.Catapult:
                resId = 5510;
                break;
            case E_AchievementID.Hammer:
                resId = 5511;
                break;
            case E_AchievementID.LanternSystem:
                resId = 5512;
                break;
            case E_AchievementID.MirrorGrinder:
                resId = 5513;
                break;
            case E_AchievementID.PolishingMachine:
                resId = 5514;
                break;
            case E_AchievementID.PillarLifter:
                resId = 5515;
                break;
            case E_AchievementID.ReciprocatingMotion:
                resId = 5516;
                break;
            case E_AchievementID.WaterSaw:
                resId = 5517;
                break;
            case E_AchievementID.Ballista:
                resId = 5518;
                break;
            case E_AchievementID.CatapultBow:
                resId = 5519;
                break;
            case E_AchievementID.ChopperBlackJade:
                resId = 5520;
                break;
            case E_AchievementID.ChopperBrimstoneBeauty:
                resId = 5521;
                break;
            // Worked check: SportsCar is model number 15, and 5507 + 15 = 5522.
            case E_AchievementID.SportsCar:
                resId = 5522;
                break;
            case E_AchievementID.TurtleSubmarine:
                resId = 5523;
                break;
            case E_AchievementID.Trevithick:
                resId = 5524;
                break;
            case E_AchievementID.Colt1911:
                resId = 5525;
                break;
            case E_AchievementID.M4A1:
                resId = 5526;
                break;
            case E_AchievementID.SWModel53:
                resId = 5527;
                break;
            case E_AchievementID.SlingsterDragster:
                resId = 5528;
                break;
            case E_AchievementID.MesserschmittBf109G6:
                resId = 5529;
                break;
            case E_AchievementID.StuG40AusfG:
                resId = 5530;
                break;
            case E_AchievementID.PzKpfwPantherAusfG:
                resId = 5531;
                break;
            case E_AchievementID.SupermarineSpitfireMkIXCXVI:
                resId = 5532;
                break;
            case E_AchievementID.PirateShip:
                resId = 5533;
                break;
            case E_AchievementID.StirlingEngine:
                resId = 5534;
                break;
            case E_AchievementID.BeamEngine:
                resId = 5535;
                break;
            case E_AchievementID.TyrannosaurusRex:
                resId = 5536;
                break;
            case E_AchievementID.Triceratops:
                resId = 5537;
                break;
            case E_AchievementID.Stegosaurus:
                resId = 5538;
                break;
            case E_AchievementID.SpaceStationMir:
                resId = 5539;
                break;
            case E_AchievementID.ClassicCar:
                resId = 5540;
                break;
            case E_AchievementID.Bismarck:
                resId = 5541;
                break;
            case E_AchievementID.P51CMustangMkIII:
                resId = 5542;
                break;
            case E_AchievementID.CoupeDragster:
                resId = 5543;
                break;
            case E_AchievementID.TigerIIAusfB:
                resId = 5544;
                break;
            case E_AchievementID.CraneTrailer:
                resId = 5545;
                break;
            case E_AchievementID.HondaCBR:
                resId = 5546;
                break;
            case E_AchievementID.FireTruck:
                resId = 5547;
                break;
            case E_AchievementID.FokkerDrI:
                resId = 5548;
                break;
            case E_AchievementID.GarbageTruck:
                resId = 5549;
                break;
            // Last entry: Excavator is model number 43, and 5507 + 43 = 5550. A new achievement
            // added after it would take 5551 to keep the run unbroken.
            case E_AchievementID.Excavator:
                resId = 5550;
                break;
            // Unlisted enum values leave resId at -1.
            default:
                break;
        }

        return resId;
    }
}
