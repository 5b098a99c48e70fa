/*
 * Runs the built example program as a child process, feeds it the bundle folder and a list of
 * actions on standard input, and checks the scene text it prints after each frame. Run locates the
 * repository root, starts the program there, writes all input at once and closes it so the
 * program's read loop ends, then splits the output into one string per frame. Each test names a
 * start or a series of actions and asserts on the lines of chosen frames, with Count used where
 * the number of matches matters.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests
{
    // Starts the program as the README does, from the repository root, answers the folder dialog
    // with stubs/bundles and gives it the actions; returns the scene printed after each frame:
    // [0] after the start, [i] after action i.
    static string[] Run(params string[] actions)
    {
        var root = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(root, "stubs", "bundles"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            WorkingDirectory = root,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using var program = Process.Start(start);
        program.StandardInput.Write(string.Join("\n", actions.Prepend("stubs/bundles")) + "\n");
        // Closing the input makes the program's ReadLine return null, so it exits after the last
        // action's frame.
        program.StandardInput.Close();
        var output = program.StandardOutput.ReadToEnd();
        program.WaitForExit();
        // Text before the first frame marker is dropped, so index 0 is the start frame; each piece
        // begins with its frame number.
        return output.Split("frame ")[1..];
    }

    /// <summary>
    /// Counts literal matches, as the text is escaped before it becomes a pattern.
    /// </summary>
    static int Count(string scene, string text) => Regex.Matches(scene, Regex.Escape(text)).Count;

    [Fact]
    public void StartShowsTheFifteenthCharacterWithItsDefaultWeapon()
    {
        var scene = Run()[0];
        Assert.Contains("charaDropdown Dropdown(14 Character 15)", scene);
        Assert.Contains("\nch_000015 Animator(ch_000015 ", scene);
        Assert.Contains("\n  face SkinnedMeshRenderer", scene);
        Assert.Contains("\nwp_000001 Animator(wp_000001 ", scene);
    }

    [Fact]
    public void ChoosingACharacterReplacesThePreviousOne()
    {
        var frames = Run("charaDropdown 0", "charaDropdown 2");
        Assert.Contains("\nch_000001 ", frames[1]);
        Assert.DoesNotContain("ch_000015", frames[1]);
        Assert.DoesNotContain("wp_", frames[1]);
        Assert.Contains("\nch_000003 ", frames[2]);
        Assert.DoesNotContain("ch_000001", frames[2]);
        Assert.Contains("\nwp_000001 ", frames[2]);
    }

    [Fact]
    public void WeaponPartsGoToTheHandMounts()
    {
        var frames = Run("weaponLDropdown 1", "weaponRDropdown 3", "weaponRDropdown 0");
        Assert.Contains("weaponRDropdown Dropdown(3 Bow)", frames[2]);
        // Each level of nesting adds two spaces of indent, so these lines show which mount each
        // piece sits under.
        Assert.Contains("    pos_l_weapon\n      l_weapon RemoveAnimationTransfrom\n      r_weapon RemoveAnimationTransfrom\n"
            + "    pos_r_weapon\n      r_weapon RemoveAnimationTransfrom\n", frames[2]);
        Assert.Equal(2, Count(frames[2], "\nwp_"));
        Assert.DoesNotContain("\nwp_", frames[3]);
    }

    [Fact]
    public void AdjustButtonsTurnAndMoveTheMountedParts()
    {
        var scene = Run("weaponLDropdown 1", "weaponLx", "weaponLx", "weaponLp")[4];
        // Rotation (1, 0, 0, 0) is a half turn about x, expected after the two weaponLx presses;
        // both pieces under the left mount must show it.
        Assert.Equal(2, Count(scene, "_weapon position(0.00, 0.00, 0.05) rotation(1.00, 0.00, 0.00, 0.00) RemoveAnimationTransfrom"));
    }

    [Fact]
    public void AttachmentsGoOnTheSpineOrTheRightHand()
    {
        var frames = Run("attachmentDropdown 1", "attachmentDropdown 2", "attachmentDropdown 0");
        Assert.Contains("    pos_r_weapon\n    at_020102 position(0.00, 0.10, 0.00) rotation(0.02, -0.06, -0.26, 0.96)\n", frames[1]);
        Assert.Contains("    pos_r_weapon\n      at_000001\n", frames[2]);
        Assert.DoesNotContain("at_020102", frames[3]);
    }

    [Fact]
    public void AnimatorOverrideAndBack()
    {
        var frames = Run("chooseAnimator 3", "chooseAnimator 0");
        Assert.Contains("\nch_000015 Animator(ch_000000_02_002 ", frames[1]);
        Assert.Contains("\nch_000015 Animator(ch_000015 ", frames[2]);
    }

    [Fact]
    public void FaceOffsetAndAttacksSwitchToFaceOne()
    {
        var frames = Run("faceDropdown 2", "key S");
        Assert.Contains("face SkinnedMeshRenderer(_DecalTex_ST=(1.00, 1.00, 0.50, 0.00))", frames[1]);
        Assert.Contains("face SkinnedMeshRenderer(_DecalTex_ST=(1.00, 1.00, 0.00, 0.00))", frames[2]);
        Assert.Contains("faceDropdown Dropdown(1 ", frames[2]);
    }

    [Fact]
    public void KeysAndControlsDriveTheAnimator()
    {
        var frames = Run("key Alpha2", "key G", "key X", "actionTurn 0.5", "key Z", "key V");
        // Rotation (0, 1, 0, 0) is a half turn about y.
        Assert.Contains("\nch_000015 rotation(0.00, 1.00, 0.00, 0.00) Animator(ch_000015 speed=1.00 State=2)", frames[1]);
        Assert.DoesNotContain("\nwp_", frames[1]);
        Assert.Contains("holdingtoggle Toggle(True)", frames[6]);
        Assert.Contains("\nch_000015 Animator(ch_000015 speed=1.00 State=6 Attack_B=True Damage=True Turn=-0.50 Holding=True RoomAwake=True)", frames[6]);
    }

    [Fact]
    public void SpeedReachesEveryAnimatorAndSpacePauses()
    {
        // An unparsable speed is expected to bring the speed back to 1.
        var frames = Run("speedinput 0.5", "key Space", "key Space", "speedinput abc");
        Assert.Equal(2, Count(frames[1], "speed=0.50"));
        Assert.Contains("speedinput InputField(0.50)", frames[1]);
        Assert.Equal(2, Count(frames[2], "speed=0.00"));
        Assert.Equal(2, Count(frames[3], "speed=0.50"));
        Assert.Equal(2, Count(frames[4], "speed=1.00"));
        Assert.Contains("speedinput InputField(1.00)", frames[4]);
    }
}
