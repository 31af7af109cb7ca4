// The host's part: the objects the game's scene holds, built as the engine would load them.
using System;
using System.Collections.Generic;
using PRIDALIN.ArenaStars;
using UnityEngine;

public static class PlayerScene
{
    /// <summary>
    /// Builds the scene: the management camera, the battle camera, the diorama and the ArenaStars
    /// object with its inspector fields (prefabs, game definition, match servers). The ArenaStars
    /// object gets Start on the first frame, as in the engine.
    /// </summary>
    public static ArenaStars Build(List<ServerSettings> matchServers)
    {
        var mainCamera = new GameObject("Main Camera");
        mainCamera.tag = "MainCamera";
        mainCamera.AddComponent<Camera>();

        var battleCamera = new GameObject("BattleCamera").AddComponent<Camera>();
        battleCamera.enabled = false;

        var diorama = new GameObject("Diorama");
        diorama.AddComponent<Renderers>();

        var root = new GameObject("ArenaStars");
        root.SetActive(false);
        var arena = root.AddComponent<ArenaStars>();
        arena.battleCamera = battleCamera;
        arena.diorama = diorama;
        arena.dioramaAnimator = diorama.AddComponent<Animator>();
        arena.matchMakingServers = matchServers;
        arena.tutorialUnitPrefab = Resources.Load<TutorialUnit>("Prefabs/TutorialUnit");
        arena.unitPrefab = Resources.Load<UnitAvatar>("Prefabs/UnitAvatar");
        arena.enginePrefab = Resources.Load<EngineAvatar>("Prefabs/EngineAvatar");
        arena.projectilePrefab = Resources.Load<ProjectileAvatar>("Prefabs/ProjectileAvatar");
        arena.propPrefab = Resources.Load<PropAvatar>("Prefabs/PropAvatar");
        arena.arenaPrefab = Resources.Load<Arena>("Prefabs/Arena");
        arena.gameDef = BuildGameDef();
        // The audio mixer asset with the groups and snapshots TinyAudio names.
        var mixer = new UnityEngine.Audio.AudioMixer();
        mixer.AddGroup("Master/Music");
        mixer.AddGroup("Master/SoundFX");
        mixer.AddSnapshot(TinyAudio.MAIN_SNAPSHOT);
        mixer.AddSnapshot(TinyAudio.LOW_PASS_SNAPSHOT);
        Resources.Register("Audio/MasterMixer", mixer);
        // The fx bundle's particle prefab the battle spawns on each unit's death.
        Resources.Register("fx/SparklesParticles_Sys", Resources.Load<ParticleSystem>("fx/SparklesParticles_Sys").gameObject);
        root.SetActive(true);
        return arena;
    }

    /// <summary>
    /// The game definition asset with its references to other assets: the UI atlas, the loading
    /// music, and an effect prefab for each effect and particle type (blank placeholders).
    /// </summary>
    static GameDef BuildGameDef()
    {
        var def = Resources.Load<GameDef>("GameDef");
        def.uiAtlas = Resources.Load<UIAtlas>("Atlases/UIAtlas");
        def.loadingMusic = Resources.Load<AudioClip>("Audio/LoadingMusic");
        def.tracerPrefab = Resources.Load<TracerEffect>("Effects/TracerEffect");
        var effect = Resources.Load<PrefabEffect>("Effects/PrefabEffect");
        var effects = new List<PrefabEffects>();
        foreach (ePrefabEffectType type in Enum.GetValues(typeof(ePrefabEffectType)))
            effects.Add(new PrefabEffects { type = type, prefab = effect });
        def.prefabEffects = effects.ToArray();
        var particles = new List<ParticleSystemLookupEntry>();
        foreach (eParticleSystemType type in Enum.GetValues(typeof(eParticleSystemType)))
            particles.Add(new ParticleSystemLookupEntry { type = type, particleSystemPrefab = Resources.Load<ParticleSystem>("Effects/ParticleSystem").gameObject });
        def.particleSystems = particles.ToArray();
        return def;
    }

    /// <summary>"host:port" entries separated by commas.</summary>
    public static List<ServerSettings> ParseServers(string list)
    {
        var servers = new List<ServerSettings>();
        foreach (var entry in list.Split(','))
        {
            var parts = entry.Trim().Split(':');
            if (parts.Length == 2)
                servers.Add(new ServerSettings { serverAddress = parts[0], serverPort = ushort.Parse(parts[1]) });
        }
        return servers;
    }
}
