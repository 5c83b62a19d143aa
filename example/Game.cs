/*
 * Sets up a scene by hand (a network manager, a server auto-start object, a 1000 by 1000 ground
 * slab and two players), then steps it and prints the local player's state after each step. Frame
 * writes the mouse axes and the Space key into the static Input and lets Engine run the
 * behaviours' Start and Update. Only after that does it move the local body with its own simple
 * integration, so the scripts see the velocity left by the previous step. Player wires each body's
 * movement and camera scripts to child transforms it creates at fixed heights. The remote player
 * is never moved by Frame.
 */
using System;
using Mirror;
using UnityEngine;

// The start, doing the engine's part: the scene that the editor would hold, and a frame for each
// line of standard input, "deltaTime mouseX mouseY space".
public class Game
{
    public readonly GameObject ground;
    public readonly Player local, remote;

    public Game()
    {
        // Clears the static scene, the started set and Time.time, so each new Game starts from an
        // empty engine and drops the objects of any earlier Game.
        Engine.LoadScene();
        NetworkServer.active = false;
        new GameObject().AddComponent<NetworkManager>();
        new GameObject().AddComponent<ServerAutoStart>();
        ground = new GameObject { tag = "Ground" };
        ground.transform.localPosition = new Vector3(0, -0.5f, 0); // top at y = 0
        ground.AddComponent<Collider>().size = new Vector3(1000, 1, 1000);
        // The ground keeps the default layer 0, so both masks come out as 1 << 0 = 1.
        local = new Player(0, 1 << ground.layer, true);
        remote = new Player(5, 1 << ground.layer, false);
    }

    // A frame, then the physics step: the local body moves, gravity acts, and it stops on the ground.
    public void Frame(float deltaTime, float mouseX, float mouseY, bool space)
    {
        Input.axes["Mouse X"] = mouseX;
        Input.axes["Mouse Y"] = mouseY;
        if (space)
            Input.held.Add(KeyCode.Space);
        else
            Input.held.Remove(KeyCode.Space);
        Engine.Frame(deltaTime);

        Rigidbody rb = local.body.GetComponent<Rigidbody>();
        // Position advances with the velocity from before gravity is added. For example, rising at
        // 6.2642 with deltaTime 0.1, the body moves up 0.626 and the velocity drops to 5.283.
        local.body.localPosition = local.body.localPosition + rb.velocity * deltaTime;
        rb.velocity = rb.velocity + Physics.gravity * deltaTime;
        // The ground's top is y = 0, so a step that ends at or below it snaps back and zeroes the
        // whole velocity, horizontal part included.
        if (local.body.localPosition.y <= 0)
        {
            local.body.localPosition.y = 0;
            rb.velocity = new Vector3(0, 0, 0);
        }
    }

    static void Main()
    {
        var game = new Game();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Each line needs four space-separated numbers, and the fourth counts as Space held
            // only when it is exactly 1.
            float[] f = Array.ConvertAll(line.Split(' '), float.Parse);
            game.Frame(f[0], f[1], f[2], f[3] == 1);
            Transform body = game.local.body;
            Console.WriteLine($"{Time.time:F2} position {V(body.position)} velocity {V(body.GetComponent<Rigidbody>().velocity)} forward {V(game.local.view.forward)}");
        }
    }

    static string V(Vector3 v) => $"({v.x:F3}, {v.y:F3}, {v.z:F3})";
}

public class Player
{
    public readonly Transform body, model, mesh, view;

    public Player(float x, int groundMask, bool isLocalPlayer)
    {
        body = new GameObject().transform;
        body.localPosition = new Vector3(x, 0, 0);
        body.gameObject.AddComponent<Rigidbody>();
        var movement = body.gameObject.AddComponent<TomatoPlayerMovement>();
        movement.groundCheck = Child(body, 0);
        movement.groundMask = groundMask;
        movement.isLocalPlayer = isLocalPlayer;

        model = Child(body, 1);
        mesh = Child(model, 0);
        // The view sits 1.6 above the body's origin, the ground check at the feet and the model at
        // 1.
        view = Child(body, 1.6f);
        view.gameObject.tag = "MainCamera";
        view.gameObject.AddComponent<Camera>();
        var look = view.gameObject.AddComponent<TomatoCameraController>();
        look.playerBody = body;
        look.playerModel = model.gameObject;
        look.isLocalPlayer = isLocalPlayer;
    }

    static Transform Child(Transform parent, float y)
    {
        Transform t = new GameObject().transform;
        t.SetParent(parent);
        t.localPosition = new Vector3(0, y, 0);
        return t;
    }
}
