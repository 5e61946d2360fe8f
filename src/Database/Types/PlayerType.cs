/*
 * Names the integer player-type codes as enum members. Each member carries a Label attribute with
 * a display name, and star players also carry a Description attribute with the individual's name.
 * Regular positionals sit in race blocks with the race in the member name, while many labels leave
 * it out, so several members share text such as Lineman or Blitzer. Star players all share one
 * label and differ only by Description. From 323 on, prefixed blocks repeat many positions under
 * new codes in ranges that are not contiguous. Elsewhere one value carries two names, and two
 * codes share one description.
 */
using BB2Replayer.Utils;
using static BB2Replayer.Utils.Extensions;
using System.ComponentModel;

namespace BB2Replayer.Database.Types
{
    /// <summary>
    /// No base type is given, so the enum is backed by int. A code with no member still converts by
    /// cast: Enum.IsDefined reports it as undefined and ToString gives the bare number. Gaps such
    /// as 35, 38, 39 and 76 fall into that case.
    /// </summary>
    public enum PlayerType
    {
        /// <summary>
        /// Lineman at code 1 carries no race in its name. Its label is the same as that of
        /// WoodElfLineman, SkavenLineman, DarkElfLineman and others, so the label text alone cannot
        /// tell which team a player belongs to.
        /// </summary>
        [Label("Lineman")] Lineman = 1,
        /// <summary>
        /// Codes 1 through 29 run in ascending order, race by race. Label text repeats across
        /// races: Catcher, for example, is the label of codes 2, 12, 70, 74, 79 and 143.
        /// </summary>
        [Label("Catcher")] HumanCatcher = 2,
        [Label("Thrower")] HumanThrower = 3,
        [Label("Blitzer")] HumanBlitzer = 4,
        [Label("Ogre")] HumanOgre = 5,
        [Label("Blocker")] DwarfBlocker = 6,
        [Label("Runner")] DwarfRunner = 7,
        [Label("Blitzer")] DwarfBlitzer = 8,
        [Label("Troll Slayer")] DwarfTrollSlayer = 9,
        [Label("Deathroller")] DwarfDeathroller = 10,
        [Label("Lineman")] WoodElfLineman = 11,
        [Label("Catcher")] WoodElfCatcher = 12,
        [Label("Thrower")] WoodElfThrower = 13,
        [Label("Wardancer")] WoodElfWardancer = 14,
        [Label("Treeman")] WoodElfTreeman = 15,
        [Label("Lineman")] SkavenLineman = 16,
        [Label("Thrower")] SkavenThrower = 17,
        [Label("Gutter Runner")] SkavenGutterRunner = 18,
        [Label("Storm Vermin")] SkavenStormVermin = 19,
        [Label("Rat Ogre")] SkavenRatOgre = 20,
        /// <summary>
        /// Unlike the blocks before it, the orc block puts the race into its label text (Orc
        /// Lineman, Orc Thrower, Orc Blitzer), but not into Goblin, Black Orc or Troll.
        /// </summary>
        [Label("Orc Lineman")] OrcLineman = 21,
        [Label("Goblin")] OrcGoblin = 22,
        [Label("Orc Thrower")] OrcThrower = 23,
        [Label("Black Orc")] OrcBlackOrc = 24,
        [Label("Orc Blitzer")] OrcBlitzer = 25,
        [Label("Troll")] OrcTroll = 26,
        [Label("Skink")] LizardmenSkink = 27,
        [Label("Saurus")] LizardmenSaurus = 28,
        [Label("Kroxigor")] LizardmenKroxigor = 29,
        /// <summary>
        /// Declaration order is not value order. The Chaos codes 32–34 are declared before the
        /// Goblins block that starts at 30. Enum.GetValues returns members sorted by value, so a
        /// listing built from it will not follow this source order.
        /// </summary>
        [Label("Beastman")] ChaosBeastman = 32,
        [Label("Chaos Warrior")] ChaosWarrior = 33,
        [Label("Minotaur")] ChaosMinotaur = 34,
        [Label("Goblin")] GoblinsGoblin = 30,
        [Label("Looney")] GoblinsLooney = 31,
        /// <summary>
        /// GoblinsTroll jumps to 44 because the star players hold 36–43. The Goblins members
        /// therefore span 30, 31, 44–46 and, with GoblinsBombardier, 107.
        /// </summary>
        [Label("Troll")] GoblinsTroll = 44,
        [Label("Pogoer")] GoblinsPogoer = 45,
        [Label("Fanatic")] GoblinsFanatic = 46,
        [Label("Bombardier")] GoblinsBombardier = 107,
        [Label("Lineman")] DarkElfLineman = 47,
        [Label("Runner")] DarkElfRunner = 48,
        [Label("Assassin")] DarkElfAssassin = 49,
        [Label("Blitzer")] DarkElfBlitzer = 50,
        [Label("Witch Elf")] DarkElfWitchElf = 51,
        /// <summary>
        /// Undead resumes at 54 after star players at 52 and 53. Count Luthor Von Drakenborg takes
        /// 59 between this block and Halflings at 60.
        /// </summary>
        [Label("Skeleton")] UndeadSkeleton = 54,
        [Label("Zombie")] UndeadZombie = 55,
        [Label("Ghoul")] UndeadGhoul = 56,
        [Label("Wight")] UndeadWight = 57,
        [Label("Mummy")] UndeadMummy = 58,
        [Label("Halfling")] HalflingsHalfling = 60,
        [Label("Treeman")] HalflingsTreeman = 61,
        [Label("Lineman")] NorseLineman = 62,
        [Label("Thrower")] NorseThrower = 63,
        [Label("Runner")] NorseRunner = 64,
        [Label("Berserker")] NorseBerserker = 65,
        [Label("Ulfwerener")] NorseUlfwerener = 66,
        [Label("Snow Troll")] NorseSnowTroll = 67,
        [Label("Linewoman")] AmazonLinewoman = 68,
        [Label("Thrower")] AmazonThrower = 69,
        [Label("Catcher")] AmazonCatcher = 70,
        [Label("Blitzer")] AmazonBlitzer = 71,
        [Label("Lineman")] ElvenUnionLineman = 72,
        [Label("Thrower")] ElvenUnionThrower = 73,
        [Label("Catcher")] ElvenUnionCatcher = 74,
        [Label("Blitzer")] ElvenUnionBlitzer = 75,
        [Label("Lineman")] HighElfLineman = 77,
        [Label("Thrower")] HighElfThrower = 78,
        [Label("Catcher")] HighElfCatcher = 79,
        [Label("Blitzer")] HighElfBlitzer = 80,
        /// <summary>
        /// Khemri and Undead both have a member labelled Skeleton (81 and 54). Necromantic repeats
        /// Zombie, Ghoul and Wight from Undead under its own codes 86–88, so these labels are
        /// ambiguous without the member name.
        /// </summary>
        [Label("Skeleton")] KhemriSkeleton = 81,
        [Label("Thro-Ra")] KhemriThroRa = 82,
        [Label("Blitz-Ra")] KhemriBlitzRa = 83,
        [Label("Tomb Guardian")] KhemriTombGuardian = 84,
        [Label("Zombie")] NecromanticZombie = 86,
        [Label("Ghoul")] NecromanticGhoul = 87,
        [Label("Wight")] NecromanticWight = 88,
        [Label("Flesh Golem")] NecromanticFleshGolem = 89,
        [Label("Werewolf")] NecromanticWerewolf = 90,
        [Label("Rotter")] NurgleRotter = 91,
        [Label("Prestigor")] NurglePrestigor = 92,
        [Label("Nurgle Warrior")] NurgleNurgleWarrior = 93,
        [Label("Beast of Nurgle")] NurgleBeastOfNurgle = 94,
        /// <summary>
        /// Ogres take 95 and 96 and Vampires take 97 and 98. Ogre, Thrall and Vampire appear as
        /// bare labels here and again in the later prefixed blocks.
        /// </summary>
        [Label("Gnoblar")] OgresGnoblar = 95,
        [Label("Ogre")] OgresOgre = 96,
        [Label("Thrall")] VampiresThrall = 97,
        [Label("Vampire")] VampiresVampire = 98,
        /// <summary>
        /// The base race blocks resume at 108, after star players at 99 and 101–106 and
        /// GoblinsBombardier at 107. Code 100 has no member.
        /// </summary>
        [Label("Hobgoblin")] ChaosDwarfHobgoblin = 108,
        [Label("Blocker")] ChaosDwarfBlocker = 109,
        [Label("Bull Centaur")] ChaosDwarfBullCentaur = 110,
        [Label("Minotaur")] ChaosDwarfMinotaur = 111,
        /// <summary>
        /// Underworld members 123–127 put Skaven into most of their labels. This keeps them apart,
        /// when shown as text, from the plain Skaven block at 16–20, whose labels are Lineman,
        /// Thrower and so on.
        /// </summary>
        [Label("Underworld Goblin")] UnderworldGoblin = 123,
        [Label("Skaven Lineman")] UnderworldSkavenLineman = 124,
        [Label("Skaven Thrower")] UnderworldSkavenThrower = 125,
        [Label("Skaven Blitzer")] UnderworldSkavenBlitzer = 126,
        [Label("Warpstone Troll")] UnderworldWarpstoneTroll = 127,
        [Label("Lineman")] BretonniansLineman = 139,
        [Label("Blitzer")] BretonniansBlitzer = 140,
        [Label("Blocker")] BretonniansBlocker = 141,
        [Label("Lineman")] KislevLineman = 142,
        [Label("Catcher")] KislevCatcher = 143,
        [Label("Blitzer")] KislevBlitzer = 144,
        /// <summary>
        /// KislevTameBear at 145 is the last base positional. Every member declared after it is
        /// either a star player or part of one of the prefixed blocks.
        /// </summary>
        [Label("Tame Bear")] KislevTameBear = 145,
        //SPs here
        [Label("Star Player")]
        [Description("Grashnak Blackhoof")]
        GrashnakBlackhoof = 36,
        /// <summary>
        /// All star players carry the label Star Player, so any display that needs the player's own
        /// name has to read the Description. Their codes are spread between the positional ranges:
        /// 36–43, 52–53, 59, 99 and 101–106 sit among base codes, and the rest run from 133 to 318.
        /// </summary>
        [Label("Star Player")]
        [Description("Griff Oberwald")]
        GriffOberwald = 37,
        [Label("Star Player")]
        [Description("Jordell Freshbreeze")]
        JordellFreshbreeze = 40,
        [Label("Star Player")]
        [Description("Ripper")]
        Ripper = 41,
        [Label("Star Player")]
        [Description("Slibli")]
        Slibli = 42,
        [Label("Star Player")]
        [Description("Varag Ghoul-Chewer")]
        VaragGhoulChewer = 43,
        /// <summary>
        /// HorkonHeartripperFallback, further down at 222, carries this same Description. The name
        /// Horkon Heartripper can therefore be reached from two codes, 52 and 222.
        /// </summary>
        [Label("Star Player")]
        [Description("Horkon Heartripper")]
        HorkonHeartripper = 52,
        // Another name for Ripper, so that code 53 reads as Morg 'n' Thorg alone.
        [Label("Star Player")]
        [Description("Ripper")]
        Ripper2 = Ripper,
        /// <summary>
        /// Ripper2, declared just above, aliases value 41 rather than adding a code. With two names
        /// on one value, Enum.ToString and Enum.GetName may return either Ripper or Ripper2. Both
        /// carry identical Label and Description attributes, so a lookup by either name reads the
        /// same text.
        /// </summary>
        [Label("Star Player")]
        [Description("Morg 'n' Thorg")]
        MorgNThorg = 53,
        [Label("Star Player")]
        [Description("Count Luthor Von Drakenborg")]
        CountLuthorVonDrakenborg = 59,
        [Label("Star Player")]
        [Description("Zara the Slayer")]
        ZaraTheSlayer = 99,
        [Label("Star Player")]
        [Description("Eldril Sidewinder")]
        EldrilSidewinder = 101,
        [Label("Star Player")]
        [Description("Lord Borak the Despoiler")]
        LordBorakTheDespoiler = 102,
        [Label("Star Player")]
        [Description("Deeproot Strongbranch")]
        DeeprootStrongbranch = 103,
        [Label("Star Player")]
        [Description("Nekbrekerekh")]
        Nekbrekerekh = 104,
        [Label("Star Player")]
        [Description("Ramtut III")]
        RamtutIII = 105,
        [Label("Star Player")]
        [Description("Icepelt Hammerblow ")]
        IcepeltHammerblow = 106,
        [Label("Star Player")]
        [Description("Bomber Dribblesnot")]
        BomberDribblesnot = 133,
        [Label("Star Player")]
        [Description("Zzharg Madeye")]
        ZzhargMadeye = 134,
        [Label("Star Player")]
        [Description("Mighty Zug")]
        MightyZug = 135,
        [Label("Star Player")]
        [Description("Hubris Rakarth")]
        HubrisRakarth = 137,
        [Label("Star Player")]
        [Description("Hakflem Skuttlespike")]
        HakflemSkuttlespike = 138,
        [Label("Star Player")]
        [Description("Barik Farblast")]
        BarikFarblast = 146,
        [Label("Star Player")]
        [Description("Dolfar Longstride")]
        DolfarLongstride = 147,
        [Label("Star Player")]
        [Description("Grotty")]
        Grotty = 148,
        [Label("Star Player")]
        [Description("Glart Smashrip Jr.")]
        GlartSmashripJr = 149,
        /// <summary>
        /// From Brick at 164 the star player codes spread out (164, 217, 222, 236, 243), leaving
        /// wide runs with no member, such as 165–216.
        /// </summary>
        [Label("Star Player")]
        [Description("Brick Far'th")]
        Brick = 164,
        [Label("Star Player")]
        [Description("Headsplitter")]
        Headsplitter = 217,
        [Label("Star Player")]
        [Description("Horkon Heartripper")]
        HorkonHeartripperFallback = 222, //can't find proper ID in list, so need fallback
        [Label("Star Player")]
        [Description("J Earlice")]
        JEarlice = 236,
        [Label("Star Player")]
        [Description("Prince Moranion")]
        PrinceMoranion = 243,
        [Label("Star Player")]
        [Description("Roxanna Darknail")]
        RoxannaDarknail = 244,
        [Label("Star Player")]
        [Description("Fezglitch")]
        Fezglitch = 247,
        [Label("Star Player")]
        [Description("Ithaca Benoin")]
        IthacaBenoin = 250,
        [Label("Star Player")]
        [Description("Lewdgrip Whiparm")]
        LewdgripWhiparm = 251,
        [Label("Star Player")]
        [Description("Max Spleenripper")]
        MaxSpleenripper = 252,
        [Label("Star Player")]
        [Description("Puggy Baconbreath")]
        PuggyBaconbreath = 253,
        [Label("Star Player")]
        [Description("Skitter Stab-Stab")]
        SkitterStabStab = 254,
        [Label("Star Player")]
        [Description("Ugroth Bolgrot")]
        UgrothBolgrot = 255,
        [Label("Star Player")]
        [Description("Hemlock")]
        Hemlock = 275,
        /// <summary>
        /// Unlike Ripper2, HemlockFallback has its own distinct value, 276. It is a second code
        /// with the same Description, not an alias, so Enum.ToString of 275 and of 276 give
        /// different names.
        /// </summary>
        [Label("Star Player")]
        [Description("Hemlock")]
        HemlockFallback = 276, //put in the list twice (so it's found in player lists), but need 275 to not get overwritten
        [Label("Star Player")]
        [Description("Wilhelm Chaney")]
        WilhelmChaney = 277,
        [Label("Star Player")]
        [Description("Willow Rosebark")]
        WillowRosebark = 280,
        [Label("Star Player")]
        [Description("Bertha Bigfist")]
        BerthaBigfist = 294,
        [Label("Star Player")]
        [Description("Fungus the Loon")]
        FungusTheLoon = 304,
        [Label("Star Player")]
        [Description("Nobbla Blackwart")]
        NobblaBlackwart = 306,
        [Label("Star Player")]
        [Description("Boomer Eziasson")]
        Boomer = 310,
        [Label("Star Player")]
        [Description("Flint Churnblade")]
        FlintChurnblade = 314,
        [Label("Star Player")]
        [Description("Hack Enslash")]
        HackEnslash = 316,
        /// <summary>
        /// HelmutWulf at 318 is the highest star player code. Codes 319–322 have no member, and the
        /// prefixed blocks start at 323.
        /// </summary>
        [Label("Star Player")]
        [Description("Helmut Wulf")]
        HelmutWulf = 318,

        /// <summary>
        /// From here on, members come in blocks named by a short prefix (Sbr, Cpp, Cgs, Fea, Egc,
        /// Afs, Aog, Hl, Vt, Usp, Au). Most of their positions already appear above under base
        /// codes. Many of their labels name the race, so they read differently from the base
        /// entries for the same position.
        /// </summary>
        [Label("High Elf Lineman")] SbrHighElfLineman = 323,
        [Label("High Elf Blitzer")] SbrHighElfBlitzer = 324,
        [Label("High Elf Thrower")] SbrHighElfThrower = 325,
        [Label("High Elf Catcher")] SbrHighElfCatcher = 326,
        /// <summary>
        /// Sbr is not consistent about race in its labels: Thrall and Vampire stay bare, while the
        /// High Elf, Chaos Dwarf and Bretonnian labels are qualified.
        /// </summary>
        [Label("Thrall")] SbrVampireThrall = 327,
        [Label("Vampire")] SbrVampire = 328,
        [Label("Chaos Dwarf Hobgoblin")] SbrChaosDwarfHobgoblin = 329,
        [Label("Chaos Dwarf Blocker")] SbrChaosDwarfBlocker = 330,
        [Label("Chaos Dwarf Bull Centaur")] SbrChaosDwarfBullCentaur = 331,
        [Label("Chaos Dwarf Minotaur")] SbrChaosDwarfMinotaur = 332,
        [Label("Bretonnian Lineman")] SbrBretLineman = 333,
        [Label("Bretonnian Blocker")] SbrBretBlocker = 334,
        [Label("Bretonnian Blitzer")] SbrBretBlitzer = 335,

        /// <summary>
        /// Cpp covers 336–348 and then jumps to 732–736 for its Underworld members. Its first three
        /// labels, Beastman, Chaos Warrior and Minotaur, are the same as those of base codes 32–34.
        /// </summary>
        [Label("Beastman")] CppBeastman = 336,
        [Label("Chaos Warrior")] CppChaosWarrior = 337,
        [Label("Minotaur")] CppMinotaur = 338,
        [Label("Skaven Lineman")] CppSkavenLineman = 339,
        [Label("Skaven Thrower")] CppSkavenThrower = 340,
        [Label("Gutter Runner")] CppSkavenGutterRunner = 341,
        [Label("Storm Vermin")] CppSkavenStormVermin = 342,
        [Label("Rat Ogre")] CppSkavenRatOgre = 343,
        [Label("Dark Elf Blitzer")] CppDarkElfBlitzer = 344,
        [Label("Dark Elf Lineman")] CppDarkElfLineman = 345,
        [Label("Dark Elf Assassin")] CppDarkElfAssassin = 346,
        [Label("Dark Elf Runner")] CppDarkElfRunner = 347,
        [Label("Witch Elf")] CppDarkElfWitchElf = 348,
        /// <summary>
        /// The Cpp Underworld members start a high range, 732–749, that other blocks also use
        /// (FeaOgre 737–738, the Egc Elven Union members 739–741 and 749). A block's codes
        /// therefore need not be contiguous.
        /// </summary>
        [Label("Underworld Goblin")] CppUnderworldGoblin = 732,
        [Label("Underworld Skaven Lineman")] CppUnderworldSkavenLineman = 733,
        [Label("Underworld Skaven Thrower")] CppUnderworldSkavenThrower = 734,
        [Label("Underworld Skaven Blitzer")] CppUnderworldSkavenBlitzer = 735,
        [Label("Warpstone Troll")] CppUnderworldWarpstoneTroll = 736,

        /// <summary>
        /// Cgs runs from 355 to 361. BeastOfNurgle at 361 sits in this run by value even though its
        /// name has no prefix. Base NurgleBeastOfNurgle at 94 carries the same label.
        /// </summary>
        [Label("Beastman")] CgsBeastman = 355,
        [Label("Chaos Warrior")] CgsChaosWarrior = 356,
        [Label("Chaos Minotaur")] CgsChaosMinotaur = 357,
        [Label("Rotter")] CgsRotter = 358,
        [Label("Pestigor")] CgsPestigor = 359,
        [Label("Nurgle Warrior")] CgsNurgleWarrior = 360,
        [Label("Beast of Nurgle")] BeastOfNurgle = 361,

        /// <summary>
        /// Fea runs from 362 to 382 across Chaos Dwarf, Orc, Goblin and Skaven positions. Its two
        /// ogre members sit separately at 737 and 738.
        /// </summary>
        [Label("Chaos Dwarf Hobgoblin")] FeaChaosDwarfHobgoblin = 362,
        [Label("Chaos Dwarf Blocker")] FeaChaosDwarfBlocker = 363,
        [Label("Chaos Dwarf Bull Centaur")] FeaChaosDwarfBullCentaur = 364,
        [Label("Chaos Dwarf Minotaur")] FeaChaosDwarfMinotaur = 365,

        [Label("Orc Lineman")] FeaOrcLineman = 366,
        [Label("Orc Blitzer")] FeaOrcBlitzer = 367,
        [Label("Orc Thrower")] FeaOrcThrower = 368,
        [Label("Orc Goblin")] FeaOrcGoblin = 369,
        [Label("Black Orc")] FeaBlackOrc = 370,
        [Label("Orc Troll")] FeaOrcTroll = 371,
        /// <summary>
        /// Fea keeps separate Orc Goblin (369) and Goblin (372) members, and separate Orc Troll
        /// (371) and Goblin Troll (377) members, each with distinct label text.
        /// </summary>
        [Label("Goblin")] FeaGoblinGoblin = 372,
        [Label("Looney")] FeaLooney = 373,
        [Label("Pogoer")] FeaPogoer = 374,
        [Label("Bombardier")] FeaBombardier = 375,
        [Label("Fanatic")] FeaFanatic = 376,
        [Label("Goblin Troll")] FeaGoblinTroll = 377,

        [Label("Skaven Lineman")] FeaSkavenLineman = 378,
        [Label("Skaven Storm Vermin")] FeaSkavenStormVermin = 379,
        [Label("Skaven Thrower")] FeaSkavenThrower = 380,
        [Label("Skaven Gutter Runner")] FeaSkavenGutterRunner = 381,
        [Label("Skaven Rat Ogre")] FeaSkavenRatOgre = 382,

        [Label("Ogre Gnoblar")] FeaOgreGnoblar = 737,
        [Label("Ogre")] FeaOgre = 738,

        /// <summary>
        /// Egc covers 387–400 for High, Dark and Wood Elf positions. Its Elven Union members sit at
        /// 739–741 and 749.
        /// </summary>
        [Label("High Elf Lineman")] EgcHighElfLineman = 387,
        [Label("High Elf Blitzer")] EgcHighElfBlitzer = 388,
        [Label("High Elf Catcher")] EgcHighElfCatcher = 389,
        [Label("High Elf Thrower")] EgcHighElfThrower = 390,

        [Label("Dark Elf Lineman")] EgcDarkElfLineman = 391,
        [Label("Dark Elf Runner")] EgcDarkElfRunner = 392,
        [Label("Dark Elf Blitzer")] EgcDarkElfBlitzer = 393,
        [Label("Dark Elf Assassin")] EgcDarkElfAssassin = 394,
        [Label("Witch Elf")] EgcDarkElfWitchElf = 395,

        [Label("Wood Elf Lineman")] EgcWoodElfLineman = 396,
        [Label("Wood Elf Catcher")] EgcWoodElfCatcher = 397,
        [Label("Wood Elf Thrower")] EgcWoodElfThrower = 398,
        [Label("War Dancer")] EgcWarDancer = 399,
        [Label("Wood Elf Treeman")] EgcWoodElfTreeman = 400,

        [Label("Elven Union Lineman")] EgcElvenUnionLineman = 739,
        [Label("Elven Union Blitzer")] EgcElvenUnionBlitzer = 740,
        [Label("Elven Union Thrower")] EgcElvenUnionThrower = 741,
        /// <summary>
        /// EgcElvenUnionCatcher is 749, not 742. Codes 742–748 have no member, so 749 is the
        /// largest defined value in the enum.
        /// </summary>
        [Label("Elven Union Catcher")] EgcElvenUnionCatcher = 749,

        /// <summary>
        /// Afs runs from 401 to 417 across Kislev, Norse, Amazon and Lizardmen positions, with
        /// every label except the Lizardmen ones naming the race.
        /// </summary>
        [Label("Kislev Lineman")] AfsKislevLineman = 401,
        [Label("Kislev Blitzer")] AfsKislevBlitzer = 402,
        [Label("Kislev Catcher")] AfsKislevCatcher = 403,
        [Label("Kislev Tame Bear")] AfsKislevTameBear = 404,

        [Label("Norse Lineman")] AfsNorseLineman = 405,
        [Label("Norse Thrower")] AfsNorseThrower = 406,
        [Label("Norse Runner")] AfsNorseRunner = 407,
        [Label("Norse Berserker")] AfsNorseBerserker = 408,
        [Label("Norse Ulfwerener")] AfsNorseUlfwerener = 409,
        /// <summary>
        /// Yhetee appears only in prefixed blocks (410 and 455). The base Norse block's sixth
        /// member is NorseSnowTroll at 67.
        /// </summary>
        [Label("Norse Yhetee")] AfsNorseYhetee = 410,

        [Label("Amazon Linewoman")] AfsAmazonLinewoman = 411,
        [Label("Amazon Thrower")] AfsAmazonThrower = 412,
        [Label("Amazon Catcher")] AfsAmazonCatcher = 413,
        [Label("Amazon Blitzer")] AfsAmazonBlitzer = 414,

        [Label("Skink")] AfsLizardmenSkink = 415,
        [Label("Saurus")] AfsLizardmenSaurus = 416,
        [Label("Kroxigor")] AfsLizardmenKroxigor = 417,

        /// <summary>
        /// Aog runs from 418 to 437 and mixes Bretonnian, Human, Dwarf, Halfling and Wood Elf
        /// positions in a single block. Its labels name the race for most members.
        /// </summary>
        [Label("Bretonnian Blocker")] AogBretBlocker = 418,
        [Label("Bretonnian Blitzer")] AogBretBlitzer = 419,
        [Label("Bretonnian Lineman")] AogBretLineman = 420,
        [Label("Human Blitzer")] AogHumanBlitzer = 421,
        [Label("Human Lineman")] AogHumanLineman = 422,
        [Label("Human Catcher")] AogHumanCatcher = 423,
        [Label("Human Thrower")] AogHumanThrower = 424,
        [Label("Human Ogre")] AogHumanOgre = 425,
        /// <summary>
        /// AogLongBeard is the only member labelled Long Beard.
        /// </summary>
        [Label("Long Beard")] AogLongBeard = 426,
        [Label("Dwarf Blitzer")] AogDwarfBlitzer = 427,
        [Label("Troll Slayer")] AogDwarfTrollSlayer = 428,
        [Label("Dwarf Runner")] AogDwarfRunner = 429,
        [Label("Death Roller")] AogDeathRoller = 430,
        [Label("Halfling")] AogHalfling = 431,
        [Label("Halfling Treeman")] AogHalflingTreeman = 432,
        [Label("Wood Elf Lineman")] AogWoodElfLineman = 433,
        [Label("Wood Elf Catcher")] AogWoodElfCatcher = 434,
        [Label("Wood Elf Thrower")] AogWoodElfThrower = 435,
        [Label("War Dancer")] AogWarDancer = 436,
        [Label("Wood Elf Treeman")] AogWoodElfTreeman = 437,

        /// <summary>
        /// Hl runs from 438 to 459 across Human, Bretonnian, Kislev, Norse and Amazon positions.
        /// Every label in it names the race.
        /// </summary>
        [Label("Human Lineman")] HlHumanLineman = 438,
        [Label("Human Blitzer")] HlHumanBlitzer = 439,
        [Label("Human Catcher")] HlHumanCatcher = 440,
        [Label("Human Thrower")] HlHumanThrower = 441,
        [Label("Human Ogre")] HlHumanOgre = 442,
        [Label("Bretonnian Lineman")] HlBretLineman = 443,
        [Label("Bretonnian Blocker")] HlBretBlocker = 444,
        [Label("Bretonnian Blitzer")] HlBretBlitzer = 445,
        [Label("Kislev Lineman")] HlKislevLineman = 446,
        [Label("Kislev Blitzer")] HlKislevBlitzer = 447,
        [Label("Kislev Catcher")] HlKislevCatcher = 448,
        [Label("Kislev Tame Bear")] HlKislevTameBear = 449,
        [Label("Norse Lineman")] HlNorseLineman = 450,
        [Label("Norse Runner")] HlNorseRunner = 451,
        [Label("Norse Thrower")] HlNorseThrower = 452,
        [Label("Norse Berserker")] HlNorseBerserker = 453,
        [Label("Norse Ulfwerener")] HlNorseUlfwerener = 454,
        [Label("Norse Yhetee")] HlNorseYhetee = 455,
        [Label("Amazon Linewoman")] HlAmazonLinewoman = 456,
        [Label("Amazon Thrower")] HlAmazonThrower = 457,
        [Label("Amazon Catcher")] HlAmazonCatcher = 458,
        [Label("Amazon Blitzer")] HlAmazonBlitzer = 459,

        /// <summary>
        /// Vt runs from 460 to 476 across Orc, Goblin, Lizardmen and Ogre positions. Its Goblin,
        /// Lizardmen and Ogre labels drop the race again.
        /// </summary>
        [Label("Orc Lineman")] VtOrcLineman = 460,
        [Label("Orc Blitzer")] VtOrcBlitzer = 461,
        [Label("Orc Thrower")] VtOrcThrower = 462,
        [Label("Orc Goblin")] VtOrcGoblin = 463,
        [Label("Black Orc")] VtOrcBlackOrc = 464,
        [Label("Orc Troll")] VtOrcTroll = 465,
        [Label("Goblin")] VtGoblin = 466,
        [Label("Looney")] VtLooney = 467,
        [Label("Pogoer")] VtPogoer = 468,
        [Label("Bombardier")] VtBombardier = 469,
        [Label("Fanatic")] VtFanatic = 470,
        [Label("Goblin Troll")] VtTroll = 471,
        [Label("Skink")] VtSkink = 472,
        [Label("Saurus")] VtSaurus = 473,
        [Label("Kroxigor")] VtKroxigor = 474,
        [Label("Ogre")] VtOgreOgre = 475,
        [Label("Gnoblar")] VtOgreGnoblar = 476,

        /// <summary>
        /// Usp runs from 477 to 486. Its Troll label at 484 has no race qualifier, unlike Goblin
        /// Troll at 377 and 471.
        /// </summary>
        [Label("Ogre")] UspOgre = 477,
        [Label("Gnoblar")] UspGnoblar = 478,
        [Label("Goblin")] UspGoblin = 479,
        [Label("Bombardier")] UspBombardier = 480,
        [Label("Looney")] UspLooney = 481,
        [Label("Pogoer")] UspPogoer = 482,
        [Label("Fanatic")] UspFanatic = 483,
        [Label("Troll")] UspGoblinTroll = 484,
        [Label("Halfling")] UspHalfling = 485,
        [Label("Treeman")] UspTreeman = 486,

        /// <summary>
        /// Au runs from 492 to 504, and codes 487–491 have no member. Only its first skeleton label
        /// names Undead, while Khemri Skeleton at 499 names Khemri.
        /// </summary>
        [Label("Undead Skeleton")] AuUndeadSkeleton = 492,
        [Label("Zombie")] AuUndeadZombie = 493,
        [Label("Ghoul")] AuUndeadGhoul = 494,
        [Label("Wight")] AuWight = 495,
        [Label("Mummy")] AuMummy = 496,
        [Label("Werewolf")] AuNecroWerewolf = 497,
        [Label("Flesh Golem")] AuNecroFleshGolem = 498,
        [Label("Khemri Skeleton")] AuKhemriSkeleton = 499,
        [Label("Thro-Ra")] AuKhemriThroRa = 500,
        [Label("Blitz-Ra")] AuKhemriBlitzRa = 501,
        [Label("Tomb Guardian")] AuKhemriTombGuardian = 502,
        [Label("Thrall")] AuThrall = 503,
        /// <summary>
        /// AuVampire at 504 is the last member declared but not the largest value. The 732–749
        /// range lies above it, so sorting by value puts those members last.
        /// </summary>
        [Label("Vampire")] AuVampire = 504
    }
}
