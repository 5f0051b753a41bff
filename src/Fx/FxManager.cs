using UnityEngine;
using Match3;

namespace Fx {
    /// <summary>
    /// The game's effects. Spawned objects come from the Spawner pool by prefab name; a purely
    /// visual effect whose prefab the scene lacks is skipped, while one that carries game logic
    /// (a hand or laser flight) flies a blank object instead so its message or callback still
    /// comes on time.
    /// </summary>
    public static class FxManager {
        const float kHandTime = 0.5f;
        const float kHandBackTime = 0.3f;
        const float kLaserTime = 0.4f;
        const float kFlyTime = 0.6f;
        const float kStarTime = 0.5f;
        const float kBonusTime = 0.6f;
        const float kDestroyTime = 0.6f;

        public static EffectProc GetEffectProc(GameObject go) {
            var proc = go.GetComponent<EffectProc>();
            if(proc == null)
                proc = go.AddComponent<EffectProc>();
            return proc;
        }

        // Flies the hand to the jewel, sends "Damage" to the logic's object there, and takes the
        // hand back.
        public static void IndeaManStep(GameObject logicObj, Vector3 handPos, Vector3 cellPos) {
            bool pooled;
            var hand = Spawn("FxHand", logicObj.transform, out pooled);
            hand.transform.position = handPos;
            var ep = GetEffectProc(hand);
            ep.ClearEffects();
            ep.AddEffect(new FxMoveTo(hand, kHandTime) { to = cellPos, transitionFunction = Transitions.easeInOut });
            ep.AddEffect(new FxMessage(logicObj, 0, "Damage"));
            ep.AddEffect(new FxMoveTo(hand, kHandBackTime) { to = handPos, transitionFunction = Transitions.easeIn });
            ep.AddEffect(Despawn(hand, pooled));
            ep.UpdateEffects(0);
        }

        // The laser flies from the totem's eye to the cell; callback runs when it lands.
        public static void TotemLaser(int totem, Vector3 from, Vector3 to, System.Action callback) {
            bool pooled;
            var laser = Spawn("FxLaser", null, out pooled);
            var dir = to - from;
            laser.transform.position = from;
            laser.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
            var ep = GetEffectProc(laser);
            ep.ClearEffects();
            ep.AddEffect(new FxMoveTo(laser, kLaserTime) { to = to, transitionFunction = Transitions.easeIn });
            ep.AddEffect(new Effect(null, 0) { onComplete = callback });
            ep.AddEffect(Despawn(laser, pooled));
            ep.UpdateEffects(0);
        }

        // Shows a UI part and flies it from a world point to where it stands.
        public static void PartFlyTo(GameObject uiPart, Vector3 worldFrom) {
            uiPart.SetActive(true);
            var ep = GetEffectProc(uiPart);
            ep.DoneEffects();
            var tr = uiPart.transform;
            ep.AddEffect(new FxMove(uiPart, kFlyTime) { from = worldFrom, to = tr.position, isNext = true, transitionFunction = Transitions.easeInOut });
            ep.AddEffect(new FxScale(uiPart, kFlyTime) { from = tr.localScale * 0.5f, to = tr.localScale, transitionFunction = Transitions.easeOut });
            ep.UpdateEffects(0);
        }

        public static void ShowStar(RectTransform star, Vector3 from) {
            var go = star.gameObject;
            go.SetActive(true);
            var ep = GetEffectProc(go);
            ep.DoneEffects();
            ep.AddEffect(new FxMove(go, kStarTime) { from = from, to = star.position, isNext = true, transitionFunction = Transitions.easeOut });
            ep.AddEffect(new FxScale(go, kStarTime) { from = Vector3.zero, to = star.localScale, transitionFunction = Transitions.easeOut });
            ep.UpdateEffects(0);
        }

        // A spark flying from the super bonus to a jewel it hits.
        public static void FireworkPart(Vector3 from, Vector3 to, float time) {
            var go = Spawner.Instantiate("FxFirework", null);
            if(go == null)
                return;
            go.transform.position = from;
            go.transform.localScale = Vector3.one;
            var ep = GetEffectProc(go);
            ep.ClearEffects();
            ep.AddEffect(new FxPartSysTurn(go, 0, true));
            ep.AddEffect(new FxMoveTo(go, time) { to = to, transitionFunction = Transitions.easeIn });
            ep.AddEffect(new FxDestroySpawner(go, 0));
            ep.UpdateEffects(0);
        }

        // A landed jewel's graphics hop and squash once.
        public static void Jump(GameObject jewelObj) {
            var jewel = jewelObj.GetComponent<Jewel>();
            var gr = jewel != null ? jewel.GetGraphics() : jewelObj;
            var ep = GetEffectProc(gr);
            ep.DoneEffects();
            var pos = gr.transform.localPosition;
            var scale = gr.transform.localScale;
            ep.AddEffect(new FxMoveTo(gr, 0.2f) { to = pos + Vector3.up * 0.1f, isLocal = true, isNext = true, transitionFunction = Transitions.sin00 });
            ep.AddEffect(new FxScaleTo(gr, 0.2f) { to = new Vector3(scale.x * 1.15f, scale.y * 0.85f, scale.z), transitionFunction = Transitions.sin00 });
        }

        // The flash of a bonus going off on its cell: a line along its row or column, or a burst.
        public static void ShowBonusFx(GameField gf, BonusType bonusType, Index index) {
            if(bonusType == BonusType.None)
                return;
            bool isLine = bonusType == BonusType.HLine || bonusType == BonusType.VLine;
            var go = Spawner.Instantiate(isLine ? "FxLine" : "FxBonus", gf.transform);
            if(go == null)
                return;
            go.transform.localPosition = gf.IndexToWorldPoint(index);
            go.transform.localEulerAngles = new Vector3(0, 0, bonusType == BonusType.VLine ? 90 : 0);
            var ep = GetEffectProc(go);
            ep.ClearEffects();
            ep.AddEffect(new FxPartSysTurn(go, 0, true));
            ep.AddEffect(new FxScale(go, kBonusTime) { from = Vector3.zero, to = Vector3.one, transitionFunction = Transitions.easeOut });
            ep.AddEffect(new FxDestroySpawner(go, 0));
            ep.UpdateEffects(0);
        }

        // The blast grows to size cells across around the centre cell.
        public static void AddBombFx(GameField gf, Index index, float time, int size) {
            var go = Spawner.Instantiate("FxBomb", gf.transform);
            if(go == null)
                return;
            go.transform.localPosition = gf.IndexToWorldPoint(index);
            go.transform.localEulerAngles = Vector3.zero;
            var ep = GetEffectProc(go);
            ep.ClearEffects();
            ep.AddEffect(new FxPartSysTurn(go, 0, true));
            ep.AddEffect(new FxScale(go, time) { from = Vector3.zero, to = Vector3.one * size, transitionFunction = Transitions.easeOut });
            ep.AddEffect(new FxDestroySpawner(go, 0));
            ep.UpdateEffects(0);
        }

        public static void OnJewelDestroy(Jewel jewel) {
            var go = Spawner.Instantiate("FxDestroy", jewel.transform.parent);
            if(go == null)
                return;
            go.transform.localPosition = jewel.transform.localPosition;
            go.transform.localScale = Vector3.one;
            var ep = GetEffectProc(go);
            ep.ClearEffects();
            ep.AddEffect(new FxPartSysTurn(go, 0, true));
            ep.AddEffect(new Effect(null, kDestroyTime));
            ep.AddEffect(new FxDestroySpawner(go, 0));
            ep.UpdateEffects(0);
        }

        // Pops an object that has just been born, such as the super bonus effect.
        public static void AddBonusBorn(Transform tr) {
            var ep = GetEffectProc(tr.gameObject);
            ep.AddEffect(new FxScale(tr.gameObject, 0.3f) { from = Vector3.zero, to = tr.localScale, transitionFunction = Transitions.easeOut });
            ep.UpdateEffects(0);
        }

        // Marks a jewel special with an "FxSpecial" child; a jewel already marked keeps its mark.
        public static void AddSpecial(Jewel jewel) {
            var mark = Effect.FindChild("FxSpecial", jewel.transform);
            GameObject go = mark != null ? mark.gameObject : Spawner.Instantiate("FxSpecial", jewel.transform);
            if(go == null)
                return;
            go.name = "FxSpecial";
            // Hidden like the graphics while a new jewel is still above the field.
            go.SetActive(jewel.GetGraphics().activeSelf);
            go.transform.localPosition = Vector3.zero;
            var ep = GetEffectProc(go);
            ep.ClearEffects();
            ep.AddEffect(new FxScale(go, 0.3f) { from = Vector3.zero, to = Vector3.one, transitionFunction = Transitions.easeOut });
            ep.UpdateEffects(0);
        }

        static GameObject Spawn(string prefabName, Transform parent, out bool pooled) {
            var go = Spawner.Instantiate(prefabName, parent);
            pooled = go != null;
            if(go == null) {
                go = new GameObject(prefabName);
                if(parent != null)
                    go.transform.SetParent(parent, false);
            }
            return go;
        }

        static Effect Despawn(GameObject go, bool pooled) {
            if(pooled)
                return new FxDestroySpawner(go, 0);
            return new FxDestroy(go, 0);
        }
    }
}
