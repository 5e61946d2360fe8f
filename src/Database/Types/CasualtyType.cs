/*
 * Lists casualty outcomes, each with a full Label and a compact ShortLabel, both attributes from
 * Extensions. Members take values 0 (None) to 18 (Dead) in declaration order, so inserting or
 * reordering members renumbers the ones after it.
 */
using static BB2Replayer.Utils.Extensions;

namespace BB2Replayer.Database.Types
{
    public enum CasualtyType
    {
        [Label("None")]
        [ShortLabel("None")]
        None,
        [Label("Badly Hurt (No long-term effect)")]
        [ShortLabel("BH")]
        BadlyHurt,
        /// <summary>
        /// Eight members, BrokenRibs through PinchedNerve, share the ShortLabel MNG, so a short
        /// label does not map back to a single member.
        /// </summary>
        [Label("Broken Ribs (Miss next game)")]
        [ShortLabel("MNG")]
        BrokenRibs,
        [Label("Groin Strain (Miss next game)")]
        [ShortLabel("MNG")]
        GroinStrain,
        [Label("Gouged Eye (Miss next game)")]
        [ShortLabel("MNG")]
        GougedEye,
        [Label("Broken Jaw (Miss next game)")]
        [ShortLabel("MNG")]
        BrokenJaw,
        [Label("Fractured Arm (Miss next game)")]
        [ShortLabel("MNG")]
        FracturedArm,
        [Label("Fractured Leg (Miss next game)")]
        [ShortLabel("MNG")]
        FracturedLeg,
        [Label("Smashed Hand (Miss next game)")]
        [ShortLabel("MNG")]
        SmashedHand,
        [Label("Pinched Nerve (Miss next game)")]
        [ShortLabel("MNG")]
        PinchedNerve,
        /// <summary>
        /// DamagedBack and SmashedKnee share Niggle, and the -MA and -AV pairs below also share
        /// their short labels.
        /// </summary>
        [Label("Damaged Back (Niggling Injury)")]
        [ShortLabel("Niggle")]
        DamagedBack,
        [Label("Smashed Knee (Niggling Injury)")]
        [ShortLabel("Niggle")]
        SmashedKnee,
        [Label("Smashed Hip (-MA)")]
        [ShortLabel("-MA")]
        SmashedHip,
        [Label("Smashed Ankle (-MA)")]
        [ShortLabel("-MA")]
        SmashedAnkle,
        [Label("Serious Concussion (-AV)")]
        [ShortLabel("-AV")]
        SeriousConcussion,
        [Label("Fractured Skull (-AV)")]
        [ShortLabel("-AV")]
        FracturedSkull,
        [Label("Broken Neck (-AG)")]
        [ShortLabel("-AG")]
        BrokenNeck,
        [Label("Smashed Collar Bone (-ST)")]
        [ShortLabel("-ST")]
        SmashedCollarBone,
        [Label("Dead")]
        [ShortLabel("Dead")]
        Dead
    }
}
