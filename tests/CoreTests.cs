/*
 * Checks pet levelling: a pet added through the help system at level 5 climbs cubic experience
 * thresholds, gains HP as it levels, and stops at the configured maximum, where more experience is
 * ignored.
 */
using Xunit;

namespace Torvibex.Tests
{
    /// <summary>The game's own classes that the first commit lacked: pet data rules.</summary>
    public class CoreTests : GameTest
    {
        [Fact]
        public void PetDataLevelsUpThroughItsThresholdsToTheMaximum()
        {
            var pets = System<PetSystem>();
            pets.AddPetFromHelp(10026, 5);
            var pet = pets.PetData[0];
            Assert.Equal(125, pet.GetCurLevelThresholdExp());
            int hp = pet.GetAttr_HP();

            pet.LevelUp(pet.GetNextLevelExp() - pet.Exp - 1); // one short of 6^3
            Assert.Equal(5, pet.Level);
            // Exp is 215 here, so adding 128 makes exactly 343, reaching level 7 and passing level
            // 6.
            pet.LevelUp(1 + 7 * 7 * 7 - 6 * 6 * 6); // past 6^3 and 7^3
            Assert.Equal(7, pet.Level);
            Assert.True(pet.GetAttr_HP() > hp);

            pet.LevelUp(int.MaxValue / 2);
            Assert.Equal(ConfigModel.Pet_MaxLevel, pet.Level);
            int exp = pet.Exp;
            pet.LevelUp(1000);
            Assert.Equal(exp, pet.Exp);
        }
    }
}
