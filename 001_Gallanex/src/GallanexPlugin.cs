/*
 * Loads the add-on. It binds the config, applies Harmony patch groups one at a time as the
 * settings ask, and records in GallanexFeatures.Applied which features took. Then it waits for
 * LinkClient events: activation and parameter changes rebuild the container specs from the
 * server's parameters, and deactivation clears every module's per-server state. Every frame,
 * Update drives the modules in a fixed order, each inside Guard, so an exception in one module
 * becomes a warning (at most one per cause per minute) and the rest still run. The link patches
 * are required: if they fail, nothing else is patched or subscribed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Gallanex.Containers;
using Gallanex.Crafting;
using Gallanex.Link;
using Gallanex.Production;
using Gallanex.Reporting;
using Gallanex.UI;
using Gallanex.Vacuum;
using GallanexLink;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Gallanex
{
    /// <summary>
    /// Gallanex - the Valheim client side of the Wonderland server plugin's link.
    /// </summary>
    [BepInPlugin(ModGuid, ModName, ModVersion)]
    public sealed class GallanexPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// ModGuid is also the Harmony id. SafePatch compares each patch's owner against it to find
        /// this add-on's own patches.
        /// </summary>
        public const string ModGuid = "weldevex.gallanex";
        public const string ModName = "Gallanex";
        public const string ModVersion = "0.12.1";

        internal static GallanexPlugin Instance { get; private set; }
        internal static ManualLogSource Log { get; private set; }

        /// <summary>
        /// One Harmony instance serves every patch group. Its id lets SafePatch remove a failed
        /// group's patches and lets OnDestroy remove them all.
        /// </summary>
        private readonly Harmony _harmony = new Harmony(ModGuid);
        // Problems already reported, throttled per cause so one recurring error cannot fill the log.
        private readonly Dictionary<string, float> _lastError = new Dictionary<string, float>();

        /// <summary>
        /// The order here matters. Instance and Log are set before anything logs, and the config is
        /// bound before any entry is read.
        /// </summary>
        private void Awake()
        {
            Instance = this;
            Log = Logger;
            GallanexConfig.Bind(Config);

            Log.LogInfo($"{ModName} v{ModVersion} - client companion for Wonderland servers (built for Valheim 1.0, link protocol {LinkProtocol.Version}).");
            // Returning here leaves every patch unapplied and no link events subscribed, so Update
            // and OnGUI also return at once.
            if (!GallanexConfig.Enabled.Value)
            {
                Log.LogInfo("Disabled in the config (Enabled = false): the game stays vanilla.");
                return;
            }

            if (!SafePatch(typeof(Gallanex.Link.ZNetPatches)))
            {
                Log.LogWarning("The link patches failed to apply - Gallanex will stay dormant.");
                return;
            }
            // A feature bit is set only when its setting is on and its patch group applied. A
            // switched-off or failed feature is therefore never offered to the server.
            if (GallanexConfig.ProductionEnabled.Value && SafePatch(typeof(StationHoverPatches)))
            {
                GallanexFeatures.Applied |= Feature.Production;
            }
            if (GallanexConfig.FillOnShiftUse.Value)
            {
                StationFill.Patched = SafePatch(typeof(StationFillPatches));
            }
            if (GallanexConfig.GrowContainerRows.Value && SafePatch(typeof(ContainerRowPatches)))
            {
                GallanexFeatures.Applied |= Feature.ContainerRows;
            }
            if (GallanexConfig.ReliableOpen.Value && SafePatch(typeof(ContainerOpenPatches)))
            {
                GallanexFeatures.Applied |= Feature.ReliableOpen;
            }
            if (GallanexConfig.QuickStackEnabled.Value)
            {
                SafePatch(typeof(QuickStackPatches));
            }
            // Craft and build patches both depend on the escrow group. If the escrow group fails,
            // neither is applied even with its own setting on. With CraftFromChests on and
            // BuildFromChests off, escrow and craft patches are applied and Applied gains only
            // CraftFromChests.
            bool applyEscrow = (GallanexConfig.CraftFromChests.Value || GallanexConfig.BuildFromChests.Value) && SafePatch(typeof(EscrowPatches));
            if (applyEscrow && GallanexConfig.CraftFromChests.Value && SafePatch(typeof(CraftPatches)))
            {
                GallanexFeatures.Applied |= Feature.CraftFromChests;
                SafePatch(typeof(CraftMenuPatches));
            }
            if (applyEscrow && GallanexConfig.BuildFromChests.Value && SafePatch(typeof(BuildPatches)))
            {
                GallanexFeatures.Applied |= Feature.BuildFromChests;
                SafePatch(typeof(BuildMenuPatches));
                SafePatch(typeof(BuildListPatches));
            }
            // PanelKit.Available takes the result of the UI focus patch, so a failure marks the
            // panels unavailable. When none of the three settings asks for a panel, the patch is
            // not tried at all.
            if (GallanexConfig.ProductionEnabled.Value || GallanexConfig.VacuumCooperation.Value || GallanexConfig.ShareStats.Value == ShareMode.Ask)
            {
                PanelKit.Available = SafePatch(typeof(SharedUI.UIFocus));
            }
            // ReportedStats is also marked under Never when ReportedStatsSent still lists servers.
            // The config describes those as the servers to ask to forget the user's numbers.
            if (GallanexConfig.ShareStats.Value != ShareMode.Never || GallanexConfig.ReportedStatsSent.Value.Length > 0)
            {
                GallanexFeatures.Applied |= Feature.ReportedStats;
            }
            // VacuumCoop is marked without a patch group of its own. The nudge and chest-hover
            // groups are extras: their failure does not remove the flag. Chest hover is tried only
            // when the panels are available.
            if (GallanexConfig.VacuumCooperation.Value)
            {
                GallanexFeatures.Applied |= Feature.VacuumCoop;
                if (GallanexConfig.VacuumNudge.Value)
                {
                    SafePatch(typeof(NudgePatches));
                }
                if (PanelKit.Available)
                {
                    SafePatch(typeof(ChestHoverPatches));
                }
            }
            // The handlers are subscribed last, and only when the link patches applied, so they
            // never run while the add-on is dormant.
            LinkClient.Activated += OnLinkActivated;
            LinkClient.ParamsChanged += OnParamsChanged;
            LinkClient.Deactivated += OnLinkDeactivated;
            Log.LogInfo("Ready. Waiting for a Wonderland server to advertise; nothing is sent until one does.");
        }

        /// <summary>Applies one patch group, isolating failures so one patch cannot disable the plugin.</summary>
        private bool SafePatch(Type container)
        {
            // applied collects the classes tried so far. Each class is added before PatchAll, so a
            // class that throws partway through is also backed out below.
            List<Type> applied = new List<Type>();
            try
            {
                foreach (Type type in container.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    // Only nested types carrying [HarmonyPatch] are patched. Helper types nested
                    // in the group are skipped.
                    if (type.GetCustomAttributes(typeof(HarmonyPatch), inherit: false).Length > 0)
                    {
                        applied.Add(type);
                        _harmony.PatchAll(type);
                    }
                }
                // An empty group counts as a failure, so its feature is not marked as applied.
                if (applied.Count == 0)
                {
                    Log.LogWarning($"Patch group '{container.Name}' contains no patches.");
                    return false;
                }
                if (GallanexConfig.VerboseLogging.Value)
                {
                    Log.LogInfo($"Applied Harmony patch group {container.Name} ({applied.Count} patch class(es)).");
                }
                return true;
            }
            catch (Exception ex)
            {
                // The back-out walks every method this Harmony instance has patched. It removes
                // the prefixes, postfixes, finalizers and transpilers whose owner is this add-on
                // and whose method is declared in one of this group's classes. Patches from other
                // groups, and from other mods, on the same methods stay in place.
                Log.LogWarning("Failed to apply Harmony patch group '" + container.Name + "': " + ex.GetType().Name + ": " + ex.Message);
                // Back out exactly this group's own patches.
                foreach (Type patchClass in applied)
                {
                    // An exception while backing out one class is swallowed, so the remaining
                    // classes are still tried.
                    try
                    {
                        foreach (MethodBase method in _harmony.GetPatchedMethods())
                        {
                            Patches info = Harmony.GetPatchInfo(method);
                            if (info == null)
                            {
                                continue;
                            }
                            foreach (Patch patch in info.Prefixes)
                            {
                                if (patch.owner == ModGuid && patch.PatchMethod.DeclaringType == patchClass)
                                {
                                    _harmony.Unpatch(method, patch.PatchMethod);
                                }
                            }
                            foreach (Patch patch in info.Postfixes)
                            {
                                if (patch.owner == ModGuid && patch.PatchMethod.DeclaringType == patchClass)
                                {
                                    _harmony.Unpatch(method, patch.PatchMethod);
                                }
                            }
                            foreach (Patch patch in info.Finalizers)
                            {
                                if (patch.owner == ModGuid && patch.PatchMethod.DeclaringType == patchClass)
                                {
                                    _harmony.Unpatch(method, patch.PatchMethod);
                                }
                            }
                            foreach (Patch patch in info.Transpilers)
                            {
                                if (patch.owner == ModGuid && patch.PatchMethod.DeclaringType == patchClass)
                                {
                                    _harmony.Unpatch(method, patch.PatchMethod);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // The failure is already logged above.
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// The link runs first, so the modules after it see this frame's link state.
        /// Time.unscaledDeltaTime keeps link timing independent of pause and time scale. Craft,
        /// build, escrow and save run whether or not a link is active; station controls, open watch
        /// and nudge run only while one is.
        /// </summary>
        private void Update()
        {
            if (!GallanexConfig.Enabled.Value)
            {
                return;
            }
            Guard("link", () => LinkClient.Update(Time.unscaledDeltaTime));
            Guard("craft", CraftSession.Update);
            Guard("build", BuildSession.Update);
            Guard("escrow", Escrow.Update);
            Guard("save", ProfileSaver.Update);
            Guard("fill", StationFill.Update);
            if (LinkClient.Active)
            {
                Guard("stations", StationControls.Update);
                Guard("open", OpenWatch.Update);
                Guard("quick stack", QuickStack.Update);
                Guard("nudge", Nudge.Update);
            }
            // The panels and the reported stats client tick every frame even without a link, so
            // their own code decides what to do after a link ends.
            Guard("production panel", ProductionPanel.Tick);
            Guard("chest settings", ChestSettings.Tick);
            Guard("reported stats", ReportedStatsClient.Update);
            Guard("sharing window", ConsentWindow.Tick);
        }

        /// <summary>
        /// Unity may call OnGUI several times per frame, once per GUI event. Only windows that are
        /// open are drawn, each inside its own Guard.
        /// </summary>
        private void OnGUI()
        {
            if (!GallanexConfig.Enabled.Value)
            {
                return;
            }
            // Hidden windows are skipped.
            if (ProductionPanel.IsOpen)
            {
                Guard("production panel gui", ProductionPanel.OnGUI);
            }
            if (ChestSettings.IsOpen)
            {
                Guard("chest settings gui", ChestSettings.OnGUI);
            }
            if (ConsentWindow.IsOpen)
            {
                Guard("sharing window gui", ConsentWindow.OnGUI);
            }
        }

        // ------------------------------------------------------------------ link lifecycle

        private void OnLinkActivated()
        {
            Log.LogInfo($"Linked to Wonderland {LinkClient.ServerVersion} (protocol {LinkClient.Proto}); features: {LinkClient.Features}.");
            // The specs are rebuilt from the server's parameters when the link activates and again
            // on every parameter change, and cleared when it ends.
            Guard("specs", () => ContainerSpecs.Rebuild(LinkClient.Params));
        }

        private void OnParamsChanged()
        {
            Guard("specs", () => ContainerSpecs.Rebuild(LinkClient.Params));
        }

        private void OnLinkDeactivated()
        {
            Log.LogInfo("Link to the server ended; back to vanilla behaviour.");
            // Resets every module that holds per-server state, from container specs and cached
            // stations to sessions, escrow and open windows, so nothing from one server carries
            // over to the next link.
            Guard("clear", () =>
            {
                ContainerSpecs.Clear();
                StationCache.Clear();
                OpenWatch.Clear();
                QuickStack.Clear();
                CraftSession.OnLinkLost();
                BuildSession.OnLinkLost();
                Escrow.OnLinkLost();
                StationFill.OnLinkLost();
                ChestStock.Clear();
                ProductionPanel.Clear();
                ChestSettings.Clear();
                Nudge.Clear();
                ConsentWindow.Clear();
                ReportedStatsClient.OnLinkDeactivated();
            });
        }

        // ------------------------------------------------------------------ failure isolation

        /// <summary>
        /// Runs one piece of work, turning any exception into a throttled warning.
        /// </summary>
        internal void Guard(string what, Action work)
        {
            // Any exception from work ends here, is logged through Report, and never reaches
            // Unity.
            try
            {
                work();
            }
            catch (Exception ex)
            {
                Report(what, ex);
            }
        }

        /// <summary>
        /// Warnings are throttled by what, using unscaled time. A cause logged within the last 60
        /// seconds is dropped, and the timestamp changes only when a warning is written. With
        /// errors at 10 s, 50 s and 71 s, the first and third are logged. The stack trace is added
        /// only with verbose logging.
        /// </summary>
        internal void Report(string what, Exception ex)
        {
            float now = Time.unscaledTime;
            if (_lastError.TryGetValue(what, out float last) && now - last <= 60f)
            {
                return;
            }
            _lastError[what] = now;
            Log.LogWarning("[" + what + "] " + ex.GetType().Name + ": " + ex.Message);
            if (GallanexConfig.VerboseLogging.Value)
            {
                Log.LogWarning(ex.StackTrace);
            }
        }

        /// <summary>
        /// Removes every patch made under this add-on's Harmony id, whichever group applied it.
        /// </summary>
        private void OnDestroy()
        {
            _harmony.UnpatchSelf();
        }
    }

    /// <summary>
    /// What Gallanex has applied. Applied is written once, in Awake, and never changes afterwards.
    /// </summary>
    internal static class GallanexFeatures
    {
        /// <summary>Bits for what was asked for and could be applied.</summary>
        public static Feature Applied;

        /// <summary>
        /// Returns the same bits that Awake settled, so the features offered to a server never
        /// change while the game runs.
        /// </summary>
        public static Feature Offered() => Applied;
    }

    /// <summary>Small top-left HUD messages for the local player.</summary>
    internal static class Toasts
    {
        public static void Show(string text)
        {
            // Without a local player, as on the main menu, the message is dropped.
            Player player = Player.m_localPlayer;
            if (player != null)
            {
                player.Message(MessageHud.MessageType.TopLeft, text, 0, null, false);
            }
        }
    }
}
