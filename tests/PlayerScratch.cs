using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Xunit.Abstractions;

public class PlayerScratch : GameTest
{
    readonly ITestOutputHelper log;
    public PlayerScratch(ITestOutputHelper log) { this.log = log; HealthContainer.allHealthContainers.Clear(); }

    const int PlatformLayer = 8;

    static Platform Plat(string name, float x, float y, float w, float h)
    {
        GameObject go = new GameObject(name);
        go.layer = PlatformLayer;
        go.transform.position = new Vector3(x, y);
        go.AddComponent<BoxCollider2D>().size = new Vector2(w, h);
        return go.AddComponent<Platform>();
    }

    [Fact]
    public void Explore()
    {
        PlayerController pc = null;
        EngineLoop.Build(() =>
        {
            GameObject m = new GameObject("Managers");
            Image icon = Scenes.UI<Image>(Scenes.Canvas("C"), "Icon");
            m.SetActive(false);
            SaveManager s = m.AddComponent<SaveManager>(); s.icon = icon;
            m.AddComponent<StoryManager>();
            m.AddComponent<GameManager>();
            m.AddComponent<RewiredCategoryAndLayoutManager>();
            m.SetActive(true);
            Plat("Floor", 0, -0.5f, 20, 1);
            Plat("Ceiling", 0, 6.5f, 20, 1);
            GameObject p = new GameObject("Player");
            p.tag = "Player";
            p.SetActive(false);
            p.AddComponent<Rigidbody2D>().isKinematic = true;
            p.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
            p.AddComponent<HealthContainer>();
            Jumper j = p.AddComponent<Jumper>();
            j.raycastOrigin = p.transform;
            Scenes.Set(j, "_platformLayers", (LayerMask)(1 << PlatformLayer));
            AmmoGun gun = new GameObject("Gun").AddComponent<AmmoGun>(); gun.transform.SetParent(p.transform, false);
            PlayerWeapons w = p.AddComponent<PlayerWeapons>(); w.gun = gun;
            ChargedShotgunStylePowerupController cp = p.AddComponent<ChargedShotgunStylePowerupController>(); cp.gun = gun;
            ShieldController sh = p.AddComponent<ShieldController>();
            sh.animator = p.AddComponent<Animator>(); sh.animatorBody = sh.animator;
            FlaskController fl = p.AddComponent<FlaskController>();
            InteractorController ic = p.AddComponent<InteractorController>();
            pc = p.AddComponent<PlayerController>();
            sh.player = pc;
            Scenes.Set(pc, "_gun", gun); Scenes.Set(pc, "_weapons", w); Scenes.Set(pc, "_mainWeaponPower", cp);
            Scenes.Set(pc, "_shield", sh); Scenes.Set(pc, "_flask", fl); Scenes.Set(pc, "_interactor", ic);
            pc.lockSwitchable = p.AddComponent<Switchable>();
            p.SetActive(true);
        });
        Jumper jumper = pc.GetComponent<Jumper>();
        jumper.Teleport(Vector3.zero, Quaternion.identity);
        log.WriteLine("grounded " + jumper.IsGrounded() + " parent " + pc.transform.parent);
        Rewired.InputFeed.SetAxis(21, 1f);
        EngineLoop.Step(); EngineLoop.Step();
        log.WriteLine("aiming " + jumper.IsAiming() + " targeted " + jumper.IsJumpTargeted() + " target " + (jumper.JumpTarget ? jumper.JumpTarget.position.ToString() : "-"));
        Rewired.InputFeed.SetButton(23, true); EngineLoop.Step(); Rewired.InputFeed.SetButton(23, false);
        for (int i = 0; i < 60; i++) { EngineLoop.Step(); }
        log.WriteLine("pos " + pc.transform.position + " parent " + pc.transform.parent + " grounded " + jumper.IsGrounded() + " moving " + jumper.IsMoving() + " up " + pc.transform.up);
        foreach (var e in EngineLoop.Errors) log.WriteLine(e.ToString());
    }
}
