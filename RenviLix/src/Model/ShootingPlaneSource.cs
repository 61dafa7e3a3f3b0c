/*
 * Gathers the shooting game's fixed assets in one object: single images and image lists loaded
 * from pack URIs, four lists of points, and the sound settings, all as public, writable fields.
 * Nothing here computes anything; callers pick entries by field name or by list index, so the
 * order of each list is part of what it promises. Some lists are paired by position, such as the
 * NPC images and their hit images, and must be edited together. Values are set only by the field
 * initializers, and any holder of the object may later swap or change them.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media.Imaging;

namespace RenviLix.Model
{
    /// <summary>
    /// Every field is built when an instance is created, so each instance loads its own images and
    /// owns its own lists. Changes made through one instance never reach another. The images are
    /// built unfrozen, so they belong to the thread that constructs this object; the game freezes
    /// the ones it passes to SetPixelSize, which any thread may then read. Create it on the UI
    /// thread that draws them. The pack URIs resolve only against resources built into the
    /// running WPF application.
    /// </summary>
    public class ShootingPlaneSource
    {
        /// <summary>
        /// The background is loaded from the SlotImage resource folder, unlike every other image
        /// here, which comes from PlaneGame, so moving that file breaks this field alone.
        /// </summary>
        public BitmapImage BackgroundImage = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/SlotImage/dodgingGame_bg.PNG", System.UriKind.Absolute));
        public BitmapImage BackgroundImageEmpty = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Empty.png", System.UriKind.Absolute));
        /// <summary>
        /// The MonsterImage fields are numbered V1 to V4 in field order, not by the version in
        /// their file names: MonsterImageV2 loads a laser image and MonsterImageV4 loads monster
        /// v1.2.
        /// </summary>
        public BitmapImage MonsterImageV1 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_monster_v1.3.PNG", System.UriKind.Absolute));
        public BitmapImage MonsterImageV2 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_laser_v1.1.PNG", System.UriKind.Absolute));
        public BitmapImage MonsterImageV3 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_bug_v1.1.PNG", System.UriKind.Absolute));
        public BitmapImage MonsterImageV4 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_monster_v1.2.PNG", System.UriKind.Absolute));
        public BitmapImage BombImageV1 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_bomb_v1.1.PNG", System.UriKind.Absolute));
        /// <summary>
        /// LaserImageV4 and the two small plane images are single images with no paired hit image,
        /// unlike UserPlaneB below.
        /// </summary>
        public BitmapImage LaserImageV4 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_laser_v1.4.PNG", System.UriKind.Absolute));
        public BitmapImage PlaneImageSmallV11 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_airplane_small_v1.1.PNG", System.UriKind.Absolute));
        public BitmapImage PlaneImageSmallV231 = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/G14_GAME_Component_airplane_small_v2.3.1.PNG", System.UriKind.Absolute));
        /// <summary>
        /// UserPlaneB and UserPlaneBHit differ in file name only by the _hit suffix; choosing which
        /// of the two to draw is left to the caller.
        /// </summary>
        public BitmapImage UserPlaneB = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/UserPlane_B.PNG", System.UriKind.Absolute));
        public BitmapImage UserPlaneBHit = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/UserPlane_B_hit.PNG", System.UriKind.Absolute));
        /// <summary>
        /// BulletB and LifeB are each one image, so every bullet or life drawn from this object
        /// shares the same BitmapImage instance.
        /// </summary>
        public BitmapImage BulletB = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/bullet_B_01.PNG", System.UriKind.Absolute));
        public BitmapImage LifeB = new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/life_B.PNG", System.UriKind.Absolute));

        /// <summary>
        /// Four entries in the order NPC_02, NPC_03, NPC_01, Boss, not in numeric order, so index 0
        /// is NPC_02 and index 3 is the boss image.
        /// </summary>
        public List<BitmapImage> NPCPartBList = new List<BitmapImage>()
        {
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_02.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_03.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_01.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_Boss.PNG", System.UriKind.Absolute))
        };

        /// <summary>
        /// Kept in the same order as NPCPartBList so one index serves both lists: index 2 is NPC_01
        /// here and there. A new NPC needs an entry in both lists at the same position, or a lookup
        /// gets a mismatched image or throws ArgumentOutOfRangeException.
        /// </summary>
        public List<BitmapImage> NPCPartBHitList = new List<BitmapImage>()
        {
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_02_hit.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_03_hit.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_01_hit.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/NPC_Boss_hit.PNG", System.UriKind.Absolute))
        };

        /// <summary>
        /// Five frames listed 01 to 05, so stepping an index from 0 to Count - 1 (4) shows them in
        /// file order.
        /// </summary>
        public List<BitmapImage> ExplosionPartBList = new List<BitmapImage>() {
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_01.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_02.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_03.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_04.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_05.PNG", System.UriKind.Absolute))
        };

        /// <summary>
        /// The same five-frame layout as ExplosionPartBList, but a separate set of images, so the
        /// two lists can be indexed by the same frame counter.
        /// </summary>
        public List<BitmapImage> ExplosionPlanePartBList = new List<BitmapImage> () {
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_Plane_01.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_Plane_02.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_Plane_03.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_Plane_04.PNG", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/Explosion_Plane_05.PNG", System.UriKind.Absolute))
        };

        /// <summary>
        /// Ten images where the list index equals the digit in the file name, so a digit indexes
        /// directly: the number 307, split into digits, uses indexes 3, 0 and 7. Any index outside
        /// 0 to 9 throws ArgumentOutOfRangeException.
        /// </summary>
        public List<BitmapImage> NumShootingPlaneMatrixImageList = new List<BitmapImage>()
        {
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_0.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_1.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_2.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_3.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_4.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_5.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_6.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_7.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_8.png", System.UriKind.Absolute)),
            new BitmapImage(new System.Uri(@"pack://application:,,,/Resource/PlaneGame/game_over_9.png", System.UriKind.Absolute))
        };

        /// <summary>
        /// Nine points whose X never decreases, rising from 2 to 5, while Y stays 0 for the first
        /// three points and 1 for the rest. The meaning and units of X and Y are set by the code
        /// that reads this list.
        /// </summary>
        public List<Point> NPC01Points = new List<Point> 
        {
            new Point(2, 0), 
            new Point(2.2, 0),
            new Point(2.4,0),
            new Point(2.4,1),
            new Point(2.7,1),
            new Point(3.1,1),
            new Point(3.6,1),
            new Point(4.2,1),
            new Point(5,1),
        };

       /// <summary>
       /// Nine points like NPC01Points, but Y climbs in steps 0, 0, 0, 1, then 2 for the last five,
       /// while X rises from 2.2 to 6.
       /// </summary>
       public List<Point> NPC02Points = new List<Point>
        {
            new Point(2.2, 0),
            new Point(2.5, 0),
            new Point(2.8, 0),
            new Point(2.8, 1),
            new Point(3.2, 2),
            new Point(3.8, 2),
            new Point(4.4, 2),
            new Point(5, 2),
            new Point(6, 2),
        };

        /// <summary>
        /// Y reaches 1.6 here rather than a whole number, so code reading these lists cannot assume
        /// whole-number Y values; X rises from 2.4 to 6.4 and repeats 2.8 once.
        /// </summary>
        public List<Point> NPC03Points = new List<Point>
        {
            new Point(2.4, 0),
            new Point(2.8, 0),
            new Point(2.8, 1),
            new Point(3.4, 1),
            new Point(3.7, 1.6),
            new Point(4.2, 1.6),
            new Point(4.7, 1.6),
            new Point(5.4, 1.6),
            new Point(6.4, 1.6),
        };

        /// <summary>
        /// The first two points are both (2, 0), so moving from index 0 to index 1 changes neither
        /// X nor Y; the last X is 4.8, lower than in the other three lists.
        /// </summary>
        public List<Point> NPCBOSSPoints = new List<Point>
        {
            new Point(2, 0),
            new Point(2, 0),
            new Point(2.2, 0),
            new Point(2.2, 1),
            new Point(2.5, 1),
            new Point(2.9, 1),
            new Point(3.4, 1),
            new Point(4, 1),
            new Point(4.8, 1),
        };

        /// <summary>
        /// Eight settings, each with a distinct AudioName, so a lookup by name finds exactly one
        /// entry. Only the background music sets isRepeatly to true, and SupportPlayers is 1 for
        /// the get-ready, background and leaderboard sounds and 2 for the rest. Path holds a bare
        /// file name with no folder, so turning it into a file location is left to whatever reads
        /// these settings.
        /// </summary>
        public List<AudioPlayerSetting> shooterSoundsPath = new List<AudioPlayerSetting>()
        {
            new AudioPlayerSetting { AudioName = "Shooter_GetReady", Path = "SFX_Shooter_GetReady.mp3", SupportPlayers = 1 },
            new AudioPlayerSetting { AudioName = "Shooter_Background", Path = "Music_Shooter_Background.mp3", SupportPlayers = 1, isRepeatly = true },
            new AudioPlayerSetting { AudioName = "Shooter_Damaged", Path = "SFX_Shooter_Damaged.mp3", SupportPlayers = 2 },
            new AudioPlayerSetting { AudioName = "Shooter_Fire", Path = "SFX_Shooter_Fire_4.mp3", SupportPlayers = 2 },
            new AudioPlayerSetting { AudioName = "Shooter_Explosion", Path = "SFX_Shooter_Explosion_2.mp3", SupportPlayers = 2 },
            new AudioPlayerSetting { AudioName = "SFX_UI_Click", Path = "SFX_UI_Click.mp3", SupportPlayers = 2 },
            new AudioPlayerSetting { AudioName = "SFX_UI_Hover", Path = "SFX_UI_Hover.mp3", SupportPlayers = 2 },
            new AudioPlayerSetting { AudioName = "SFX_UI_Leaderboard", Path = "SFX_UI_Leaderboard.mp3", SupportPlayers = 1 },
        };

    }

}
