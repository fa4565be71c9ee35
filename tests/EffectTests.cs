/*
 * Drives story effects and actions frame by frame on bare UIBaseItem objects, then checks
 * positions, angles, scales, alphas and sibling order against worked ease values. Item builds a
 * stage object and Run turns a story effect into an action with createUIEffect and starts it.
 * TestGame.Frames advances time for every running item at once, so each test reads several items
 * at the same moments. Each test starts with TestGame.Open and ends with TestGame.AssertNoErrors,
 * so any logged error fails it.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ET = storyBaseEffect.easeType;

public class EffectTests
{
    // An item on the stage: a RectTransform with the UIBaseItem script and a graphic.
    static UIBaseItem Item(Transform parent = null)
    {
        var go = new GameObject("item", typeof(RectTransform));
        // With false the local layout is kept, and siblings made under one parent are numbered 0,
        // 1, 2 in creation order, which the layer check relies on.
        if (parent != null) go.transform.SetParent(parent, false);
        // The RawImage is the graphic whose crossFadeAlpha and color the fade and colour effects
        // change.
        go.AddComponent<RawImage>();
        return go.AddComponent<UIBaseItem>();
    }

    static UIBaseItem Run(storyBaseEffect effect)
    {
        UIBaseItem item = Item();
        // Every item started here shares the clock that TestGame.Frames advances, so all of them
        // are read at the same elapsed time.
        item.runAction(effect.createUIEffect());
        return item;
    }

    /// <summary>
    /// The default tolerance of 0.05 covers expectations rounded to two decimals.
    /// </summary>
    static void Near(float expected, float actual, float within = 0.05f) { Assert.InRange(actual, expected - within, expected + within); }

    [Fact]
    public void TimedTransformsRunWithTheirEaseAndRepeat()
    {
        TestGame.Open();
        // The move repeats twice, 2.4 s in all; rotate and scale run 1.2 s once with back easing,
        // and inOut runs 1.2 s with back-in-out.
        UIBaseItem move = Run(new storyMoveToEffect { time = 1.2, x = 100, y = 50, m_repeat = 2 });
        UIBaseItem rotate = Run(new storyRotateToEffect { time = 1.2, z = 90, m_easeType = ET.backOut });
        UIBaseItem scale = Run(new storyScaleToEffect { time = 1.2, x = 3, y = 3, z = 1, m_easeType = ET.backIn });
        UIBaseItem inOut = Run(new storyMoveToEffect { time = 1.2, x = 100, m_easeType = ET.backInOut });

        TestGame.Frames(0.3f);                           // a quarter: back-in-out first backs off
        // Back-in-out at t = 0.25 with constant 1.70158 × 1.525: (0.5² × (3.5949 × 0.5 − 2.5949))
        // / 2 ≈ −0.0997, so x = 100 × −0.0997 ≈ −9.97.
        Near(-9.97f, inOut.RT.anchoredPosition.x);
        TestGame.Frames(0.3f);                           // half way
        // A linear move at t = 0.5 gives (100, 50) × 0.5 = (50, 25).
        Near(50, move.RT.anchoredPosition.x);
        Near(25, move.RT.anchoredPosition.y);
        // Back-out at t = 0.5: 1 + 2.70158 × (−0.5)³ + 1.70158 × (−0.5)² ≈ 1.0877, and 90 × 1.0877
        // ≈ 97.9.
        Near(97.9f, rotate.transform.localEulerAngles.z); // back-out overshoots
        // Back-in at t = 0.5: 2.70158 × 0.125 − 1.70158 × 0.25 ≈ −0.0877, so the scale is 1 + (3 −
        // 1) × −0.0877 ≈ 0.825.
        Near(0.825f, scale.transform.localScale.x, 0.01f); // back-in dips below the start
        TestGame.Frames(0.3f);
        // At t = 0.75 back-in-out gives about 1.0997, the mirror of the quarter point, so x ≈
        // 109.97.
        Near(109.97f, inOut.RT.anchoredPosition.x);
        TestGame.Frames(0.9f);                           // the second loop of the move, half way
        // At 1.8 s the move is 0.6 s into its second loop and reads 50 again, so each repeat runs
        // from the start position, not from (100, 50).
        Near(50, move.RT.anchoredPosition.x);
        // Rotate, scale and inOut ended at 1.2 s and hold their exact targets with no overshoot
        // left.
        Assert.Equal(90, rotate.transform.localEulerAngles.z, 2);
        Assert.Equal(new Vector3(3, 3, 1), scale.transform.localScale);
        Assert.Equal(new Vector2(100, 0), inOut.RT.anchoredPosition);
        Assert.False(rotate.runningAction());
        Assert.True(move.runningAction());
        TestGame.Frames(0.7f);
        // At 2.5 s both loops are done (2 × 1.2 = 2.4 s), and the move rests on its target.
        Assert.Equal(new Vector2(100, 50), move.RT.anchoredPosition);
        Assert.False(move.runningAction());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void FadeColourSoundAndLayerEffectsChangeTheItem()
    {
        TestGame.Open();
        // The fade runs 1 s twice, the tint 1 s once with back-in set, and the audio effect names
        // the clip bg.
        UIBaseItem fade = Run(new storyFadeToEffect { time = 1, a = 0.25, m_repeat = 2 });
        UIBaseItem tint = Run(new storyColorToEffect { time = 1, color = new IColor(1, 0, 0, 0.5f), m_easeType = ET.backIn });
        UIBaseItem sound = Run(new storyAudioEffect { name = "bg" });
        RawImage fadeImage = fade.GetComponent<RawImage>(), tintImage = tint.GetComponent<RawImage>();

        TestGame.Frames(0.5f);
        // The alpha goes linearly from 1 to 0.25: 1 + (0.25 − 1) × 0.5 = 0.625.
        Near(0.625f, fadeImage.crossFadeAlpha);
        Near(0.5f, tintImage.color.g);                  // the graphic times the tint: no ease
        // The tint's alpha goes to crossFadeAlpha, also linearly here: 1 + (0.5 − 1) × 0.5 = 0.75,
        // while the graphic's own colour keeps alpha 1.
        Near(0.75f, tintImage.crossFadeAlpha);
        // The clip is found by name among the SoundManager's AudioSources, so the check does not
        // depend on which source played it.
        AudioSource played = System.Array.Find(TestGame.Find<SoundManager>().GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "bg");
        Assert.True(played.isPlaying);
        Assert.False(sound.runningAction());             // a sound does not hold its item
        TestGame.Frames(0.6f);
        // After its first loop the fade holds 0.25 through the second loop instead of restarting
        // from 1.
        Near(0.25f, fadeImage.crossFadeAlpha, 0.001f);
        Assert.Equal(new Color(1, 0, 0, 1), tintImage.color);
        Near(0.5f, tintImage.crossFadeAlpha, 0.001f);
        Assert.False(tint.runningAction());
        Assert.True(fade.runningAction());               // its repeat holds it for another second
        TestGame.Frames(1);
        Assert.False(fade.runningAction());

        var parent = new GameObject("stage", typeof(RectTransform)).transform;
        UIBaseItem layered = Item(parent);
        Item(parent);
        Item(parent);
        // The sibling index is read right after each runAction with no frame between, so the layer
        // change takes effect inside the call.
        int[] order = new int[4];
        var moves = new[] { AcChangeLayer.EMoveType.MoveToTop, AcChangeLayer.EMoveType.MoveDown, AcChangeLayer.EMoveType.MoveToBotton, AcChangeLayer.EMoveType.MoveUp };
        for (int i = 0; i < moves.Length; i++)
        {
            layered.runAction(new storyLayerEffect { m_moveType = moves[i] }.createUIEffect());
            order[i] = layered.transform.GetSiblingIndex();
        }
        // From index 0 of three siblings: to top gives 2, down gives 1, to bottom gives 0 and up
        // gives 1.
        Assert.Equal(new[] { 2, 1, 0, 1 }, order);
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void QueuesWithRepeatEndAtTheirActionTimeNestedOnesToo()
    {
        TestGame.Open();
        // One pass of the outer queue is a 0.5 s move plus a 0.2 s delay twice, 0.9 s, and two
        // passes make 1.8 s.
        var queue = new storyQueueEffect { m_repeat = 2 };
        queue.m_effectList.Add(new storyMoveToEffect { time = 0.5, x = 100, m_easeType = ET.backOut });
        queue.m_effectList.Add(new storyDelayEffect { time = 0.2, m_repeat = 2 });
        var inner = new storyQueueEffect { m_repeat = 2 };
        inner.m_effectList.Add(new storyDelayEffect { time = 0.25 });
        // nested repeats twice an inner queue that repeats a 0.25 s delay twice: 0.25 × 2 × 2 = 1
        // s.
        var nested = new storyQueueEffect { m_repeat = 2 };
        nested.m_effectList.Add(inner);
        Assert.True(queue.actionTime(out float queueTime));
        Assert.True(nested.actionTime(out float nestedTime));
        Assert.Equal(1.8f, queueTime, 3);
        Assert.Equal(1f, nestedTime, 3);
        // A repeat of −1 has no end, so actionTime reports false.
        Assert.False(new storyDelayEffect { time = 1, m_repeat = -1 }.actionTime(out _));

        UIBaseItem item = Run(queue), nestedItem = Run(nested);
        TestGame.Frames(0.5f);
        // At 0.5 s the back-out move has reached 100, before the delays start.
        Near(100, item.RT.anchoredPosition.x, 0.5f);
        TestGame.Frames(0.4f);
        // nestedItem ends at 1 s, so it still runs at 0.9 s and has stopped at 1.1 s.
        Assert.True(nestedItem.runningAction());
        TestGame.Frames(0.2f);
        Assert.False(nestedItem.runningAction());
        Assert.True(item.runningAction());
        TestGame.Frames(0.6f);
        // item ends at 1.8 s, so it still runs at 1.7 s and has stopped at 1.9 s.
        Assert.True(item.runningAction());
        TestGame.Frames(0.2f);                           // 1.9 s
        Assert.False(item.runningAction());
        TestGame.AssertNoErrors();
    }

    [Fact]
    public void ByActionsAddUpOverRepeatsCallbacksRunAndRemoveAllStops()
    {
        TestGame.Open();
        UIBaseItem item = Item();
        GameObject called = null;
        var queue = new AcQueue();
        // The queue runs the 0.5 s move-by three times, 1.5 s, and only then calls the function
        // with the item's GameObject.
        queue.addAction(new AcMoveBy(0.5f, 10, -20).setRepeat(3));
        queue.addAction(new AcCallFuncOAction(go => called = go));
        item.runAction(queue);
        // Actions started on one item run side by side: the queue, the rotate-by and the scale-by.
        item.runAction(new AcRotateBy(0.5f, 0, 0, 45).setRepeat(2));
        item.runAction(new AcScaleBy(0.5f, 0.5f, 0.25f, 0).setRepeat(2));
        UIBaseItem quick = Item();    // a frame spans three loops
        // Once all loops are done the angle is 6 × 10 = 60 and the scale 1 + 4 × 0.5 = 3; each
        // loop adds its full change, so loops that end inside one frame are not lost.
        quick.runAction(new AcRotateBy(0.01f, 0, 0, 10).setRepeat(6));
        quick.runAction(new AcScaleBy(0.01f, 0.5f, 0, 0).setRepeat(4));

        TestGame.Frames(0.7f);
        // At 0.7 s one 45-degree loop is done plus 0.2/0.5 of the next: 45 + 18 = 63, and the
        // scale is 1 + 0.5 + 0.5 × 0.4 = 1.7.
        Near(63, item.transform.localEulerAngles.z);
        Near(1.7f, item.transform.localScale.x);
        Assert.Equal(60, quick.transform.localEulerAngles.z, 2);
        Assert.Equal(3, quick.transform.localScale.x, 3);
        TestGame.Frames(0.4f);
        Assert.Equal(90, item.transform.localEulerAngles.z, 2);
        Assert.Equal(new Vector3(2, 1.5f, 1), item.transform.localScale);
        // At 1.1 s two 10-unit loops are done plus 0.1/0.5 of the third: 20 + 2 = 22; the callback
        // waits for the third loop to end.
        Near(22, item.RT.anchoredPosition.x, 0.5f);
        Assert.Null(called);
        TestGame.Frames(0.5f);
        // At 1.6 s the moves sum to 3 × (10, −20) = (30, −60), and the callback has received the
        // item's GameObject.
        Assert.Equal(new Vector2(30, -60), item.RT.anchoredPosition);
        Assert.Same(item.gameObject, called);

        // Starting from x = 30, half of this 100-unit move reaches 80 at 0.5 s; removeAllAction
        // stops it there, so the next 0.5 s adds nothing.
        item.runAction(new AcMoveBy(1, 100, 0));
        TestGame.Frames(0.5f);
        item.removeAllAction();
        TestGame.Frames(0.5f);
        Near(80, item.RT.anchoredPosition.x, 2);
        Assert.False(item.runningAction());

        Driven driven = new GameObject("driven", typeof(RectTransform)).AddComponent<Driven>();
        var move = new AcMoveBy(1, 100, 0);
        // The action is handed to the item and started from its updateItem inside the item's own
        // frame update, then stopped the same way.
        driven.start = move;    // run from its own update
        TestGame.Frames(0.1f);
        Assert.True(driven.runningAction(move));
        driven.stop = move;
        TestGame.Frames(0.1f);
        Assert.False(driven.runningAction(move));
        TestGame.AssertNoErrors();
    }

    // An item that runs and stops actions in its own update, as a subclass may.
    class Driven : UIBaseItem
    {
        /// <summary>
        /// Set by the test; updateItem uses each one once and clears both, so an action is started
        /// or stopped a single time.
        /// </summary>
        public AcAction start, stop;
        /// <summary>
        /// Runs during the item's own update, so runAction and stopAction are called while the
        /// item's actions are being stepped.
        /// </summary>
        protected override void updateItem()
        {
            if (start != null) runAction(start);
            if (stop != null) stopAction(stop);
            start = stop = null;
        }
    }
}
