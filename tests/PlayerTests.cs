/*
 * Runs the unlicensed player. Player writes the house scene as a published bin file, clears the
 * output, opens it with openBinFile and waits as the editor tests do. The tests check the load and
 * missing-file messages and the controls on screen. They also step through viewpoints with
 * Standpunkte and move the walker with held keys, mouse buttons and Seconds, which turns a time
 * into whole frames.
 */
using UnityEngine;
using Xunit;

/// <summary>The player's jobs: a published scene opens, its viewpoints step in turn, the walker walks.</summary>
public class PlayerTests
{
    /// <summary>
    /// Unlicensed, so no editor menu is set up. The output is cleared so the wait matches this
    /// load.
    /// </summary>
    static Harness Player()
    {
        Harness h = new Harness();
        SceneFile.Write(h.Home, "house", bin: true);
        Textout.setText("");
        h.Z.openBinFile("house.bin");
        EditorTests.Loaded(h);
        return h;
    }

    static Vector3 Walker() { return GameObject.Find("First Person Controller").transform.position; }

    [Fact]
    public void APublishedSceneOpensAndAMissingOneIsReported()
    {
        using (Harness h = Player())
        {
            Assert.Equal("scene loaded", Textout.getText());
            Assert.Equal(3, ((PresenterSymbolObject)h.Z.getPresenterList()["S_Chair&7"]).transforms.Length);
            Assert.Equal(SceneFile.ChairColor, EditorTests.ChairMaterial(h).color);

            // Waits for the load message to be cleared before the flash time is read and the next
            // file is opened.
            h.Frames(100, () => Textout.getText() == "");
            Assert.Equal(1f, GameObject.Find("Main Camera").GetComponent<CamFlash>().sTime);
            // The name is given without an extension, and the message names gone.bin.
            h.Z.openBinFile("gone");
            EditorTests.Loaded(h);
            Assert.Equal("ERROR: gone.bin not found - no scene loaded", Textout.getText());
            // With no scene loaded, the screen shows only the two buttons and the error text.
            Assert.Equal(new[] { "Beenden", "Standpunkte", Textout.getText() }, h.Screen());
            Assert.DoesNotContain("Exception:", h.Log.ToString());
        }
    }

    [Fact]
    public void ViewpointsStepInTurnBackToTheFirst()
    {
        using (Harness h = Player())
        {
            Assert.Equal(new Vector3(-4, 1.7f, -5), Walker());
            Assert.True(h.Click("Standpunkte"));
            Assert.Equal(new Vector3(3, 1.7f, 3), Walker());
            // The second viewpoint faces 180 degrees, checked to two decimals.
            Assert.Equal(180f, GameObject.Find("First Person Controller").transform.eulerAngles.y, 2);
            // Right after the step, the screen flash is still past half of its blend.
            Assert.True(GameObject.Find("Main Camera").GetComponent<CamScreenFlash>().blend > 0.5f);
            Assert.True(h.Click("Standpunkte"));
            Assert.Equal(new Vector3(-4, 1.7f, -5), Walker());
            Assert.Contains("isUp True orig (3.0, 1.7, 3.0)", h.Log.ToString());
        }
    }

    [Fact]
    public void KeysMoveAndTurnTheWalker()
    {
        using (Harness h = Player())
        {
            Transform walker = GameObject.Find("First Person Controller").transform;
            Input.Hold(KeyCode.W);
            // Seconds rounds up to whole frames of Engine.FrameTime.
            h.Seconds(0.5f);
            Input.Release(KeyCode.W);
            h.Frames(1);
            Assert.True(walker.position.z > -4.5f, "forward along the viewpoint's heading");
            // x stays at -4 to three decimals, so the walk goes straight along z.
            Assert.Equal(-4f, walker.position.x, 3);

            Input.Hold(KeyCode.RightControl);
            Input.Hold(KeyCode.RightArrow);
            h.Seconds(0.3f);
            Input.Release(KeyCode.RightArrow);
            Input.Release(KeyCode.RightControl);
            h.Frames(1);
            // Right Control with Right Arrow turns the walker. Any heading from 5 to 90 degrees
            // passes.
            Assert.InRange(walker.eulerAngles.y, 5f, 90f);

            Input.Hold(KeyCode.LeftControl);
            Input.Hold(KeyCode.RightArrow);
            h.Seconds(0.3f);
            Input.Release(KeyCode.RightArrow);
            h.Frames(1);
            // Left Control is released one frame after the arrow. The mouse click that follows
            // must not change the heading.
            Input.Release(KeyCode.LeftControl);
            h.Frames(1);
            float turned = walker.eulerAngles.y;
            Input.MouseButton(0, true);
            h.Frames(1);
            Input.MouseButton(0, false);
            h.Frames(1);
            Assert.Equal(turned, walker.eulerAngles.y, 2);

            Input.Hold(KeyCode.PageUp);
            h.Seconds(0.3f);
            Input.Release(KeyCode.PageUp);
            h.Frames(1);
            // PageUp lifts the walker above 2. One PageDown press brings it to 1 within a second.
            Assert.True(walker.position.y > 2f, "PageUp rises");
            Input.Press(KeyCode.PageDown);
            h.Seconds(1f);
            Assert.Equal(1f, walker.position.y, 2);

            float heading = walker.eulerAngles.y;
            Input.MouseButton(0, true);
            h.Frames(1);
            Input.MoveMouse(100, 0);
            h.Frames(2);
            // Moving the mouse with the left button held turns the walker.
            Assert.NotEqual(heading, walker.eulerAngles.y, 1);
            Input.MouseButton(0, false);
            h.Frames(1);

            Input.Press(KeyCode.Pause);
            h.Seconds(1f);
            float turning = walker.eulerAngles.y;
            h.Seconds(1f);
            // Pause starts a steady turn of 6 degrees per second, measured after the first second.
            // A second Pause stops it.
            Assert.Equal(6f, walker.eulerAngles.y - turning, 1);
            Input.Press(KeyCode.Pause);
            h.Frames(2);
            turning = walker.eulerAngles.y;
            h.Seconds(1f);
            Assert.Equal(turning, walker.eulerAngles.y, 2);
        }
    }
}
