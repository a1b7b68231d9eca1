using System;
using System.ComponentModel;

namespace SharedLib
{
    /// <summary>
    /// How an app's age rating is given: an age rating above zero is an age, zero none,
    /// -1 to -20 a <see cref="PEGI"/> rating and -21 to -40 an <see cref="ESRB"/> rating.
    /// </summary>
    public enum AgeRatingType
    {
        [Description("None")]
        None,
        [Description("Age")]
        Age,
        [Description("Manual")]
        Manual,
        [Description("PEGI")]
        PEGI,
        [Description("ESRB")]
        ESRB
    }

    /// <summary>
    /// PEGI ratings.
    /// </summary>
    public enum PEGI
    {
        [Description("PEGI 3"), AgeRating(3)]
        PEGI3 = -1,
        [Description("PEGI 7"), AgeRating(7)]
        PEGI7 = -2,
        [Description("PEGI 12"), AgeRating(12)]
        PEGI12 = -3,
        [Description("PEGI 16"), AgeRating(16)]
        PEGI16 = -4,
        [Description("PEGI 18"), AgeRating(18)]
        PEGI18 = -5
    }

    /// <summary>
    /// ESRB ratings.
    /// </summary>
    public enum ESRB
    {
        [Description("Early Childhood"), AgeRating(3)]
        EC = -21,
        [Description("Everyone"), AgeRating(6)]
        E = -22,
        [Description("Everyone 10+"), AgeRating(10)]
        E10 = -23,
        [Description("Teen"), AgeRating(13)]
        T = -24,
        [Description("Mature 17+"), AgeRating(17)]
        M = -25,
        [Description("Adults Only 18+"), AgeRating(18)]
        AO = -26
    }

    /// <summary>
    /// The least age of a rating.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AgeRatingAttribute : Attribute
    {
        public AgeRatingAttribute(int age)
        {
            Age = age;
        }

        public int Age { get; }
    }
}
