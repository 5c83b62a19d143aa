using Mirror;
using UnityEngine;
using Xunit;

// One class, so that the tests, sharing the engine's static state, run one at a time. With the
// defaults a jump goes up at sqrt(2 * 9.81 * 2) = 6.2642 and stays 2 * 6.2642 / 9.81 = 1.2771 s.
public class GameTests
{
    readonly Game game = new Game();

    Vector3 Velocity => game.local.body.GetComponent<Rigidbody>().velocity;

    [Fact]
    public void ServerStartsWithTheScene()
    {
        game.Frame(0.1f, 0, 0, false);
        Assert.True(NetworkServer.active);

        var again = new Game();
        NetworkServer.active = true;
        NetworkManager.singleton = null;
        again.Frame(0.1f, 0, 0, false);
    }

    [Fact]
    public void LocalPlayerSeesThroughItsOwnCameraWithoutItsModel()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        game.Frame(0.1f, 0, 0, false);

        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.False(Cursor.visible);
        Assert.Equal(8, game.local.model.gameObject.layer);
        Assert.Equal(8, game.local.mesh.gameObject.layer);
        Assert.Equal(~(1 << 8), game.local.view.GetComponent<Camera>().cullingMask);
        Assert.False(game.remote.view.GetComponent<Camera>().enabled);
        Assert.Same(game.local.view.GetComponent<Camera>(), Camera.main);
    }

    [Fact]
    public void MouseTurnsTheBodyAndPitchesTheViewUpToStraightUp()
    {
        game.Frame(0.1f, 0.9f, 0, false); // 0.9 * 1000 * 0.1 = 90 degrees right
        AssertVector(1, 0, 0, game.local.view.forward);
        game.Frame(0.1f, 0, 0.45f, false);
        AssertVector(0.7071f, 0.7071f, 0, game.local.view.forward);
        game.Frame(0.1f, 0, 1, false);
        AssertVector(0, 1, 0, game.local.view.forward);
        AssertVector(0, 0, 1, game.remote.view.forward);
    }

    [Fact]
    public void ChargedJumpLaunchesAlongTheViewOnlyFromTheGround()
    {
        // Turned right, looking 45 degrees down, charged 1.1 s: 3 + 2.33 * 1.1 = 5.563 over
        // 1.2771 s, and 6.2642 - 0.981 up after the first step.
        game.Frame(1, 0.09f, -0.045f, true);
        game.Frame(0.1f, 0, 0, false);
        AssertVector(4.356f, 5.283f, 0, Velocity);

        game.Frame(0.1f, 0, 0, true);
        game.Frame(0.1f, 0, 0, false);
        AssertVector(4.356f, 5.283f - 1.962f, 0, Velocity);
    }

    [Fact]
    public void UntaggedGroundDoesNotGround()
    {
        game.ground.tag = "Untagged";
        game.Frame(1, 0, 0, true);
        game.Frame(0.1f, 0, 0, false);
        Assert.Equal(0, Velocity.y);
    }

    [Fact]
    public void MomentumGrowsWhenPerfectDecaysWhenOkAndResetsWhenLate()
    {
        // Charges of 10: late, perfect, perfect, OK (1.21 * 0.9), OK (floor 1), perfect, late;
        // 10 * momentum / 1.2771 along z.
        game.Frame(3.5f, 0, 0, true);
        game.Frame(0.1f, 0, 0, false);
        Assert.Equal(7.830f, Velocity.z, 3);
        foreach (var (wait, speed) in new[] { (0.08f, 8.613f), (0.08f, 9.475f), (0.2f, 8.527f), (0.2f, 7.830f), (0.08f, 8.613f), (0.5f, 7.830f) })
        {
            // Charged in the air, landed, released that long after landing.
            game.Frame(3.5f, 0, 0, true);
            game.Frame(1, 0, 0, true);
            game.Frame(0.1f, 0, 0, true);
            game.Frame(wait, 0, 0, false);
            Assert.Equal(speed, Velocity.z, 3);
        }
    }

    static void AssertVector(float x, float y, float z, Vector3 v)
    {
        Assert.Equal(x, v.x, 3);
        Assert.Equal(y, v.y, 3);
        Assert.Equal(z, v.z, 3);
    }
}
