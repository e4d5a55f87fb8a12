/*
 * Drives the port scene (GsCreateBoat) the way a player would, by clicking named UI paths, and
 * checks game.Data, the boat's children and the tips. Port builds a fresh player, clears the
 * guide, can redeem a code for extra soldiers, and enters the port; it returns the lowest soldier
 * id. Ok, Asks and Tip confirm a message box, check what it asks and wait for a tip, and most
 * refusals arrive through one of them. Pieces on the boat and in the barracks list are named
 * armid_level_id, so "10002_1_" + id is the first shield soldier at level 1.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The port's formations, barracks list, soldier info and placing by hand.</summary>
public class PortTests
{
    /// <summary>A new player, the guide out of the way, into the port; the id of its first soldier.</summary>
    static int Port(Game game, bool redeem = false)
    {
        // ToMain gives a new player in the main scene.
        game.ToMain();
        game.Data.IsNoviceGuide = true;
        // The canvas is sent ShowBtn so that its buttons become clickable.
        game.Do("send UICanvas ShowBtn");
        if (redeem)
        {
            game.Do("click UICanvas/btn_system");
            game.Do("type UICanvas/SystemSettings(Clone)/input NAVY2026");
            game.Do("click UICanvas/SystemSettings(Clone)/btn_receive");
            game.Until(() => game.Data.propArmData.Count == 3);
        }
        // The lowest key is the soldier that the attack formation already holds.
        int id = game.Data.propArmData.Keys.Min();
        game.Do("click UICanvas/btn_gangkou");
        game.Until(() => Game.InScene("GsCreateBoat"));
        // Two frames pass so the scene can build the boat's children.
        game.Frames(2);
        return id;
    }

    /// <summary>
    /// This is the path prefix of the soldier info panel's fields and buttons.
    /// </summary>
    const string Info = "UICanvas/ArmInfoPanel(Clone)/arminfo/";

    static void Ok(Game game) { game.Do("click UICanvas/MessageBox(Clone)/btn_ok"); }

    static void Asks(Game game, string text) { Assert.Contains("MessageBox(Clone)/content: " + text, game.Screen); }

    /// <summary>
    /// Tip polls until the tip is shown, because a tip can appear some frames after the click.
    /// </summary>
    static void Tip(Game game, string text) { game.Until(() => game.Screen.Contains("ShowMessage(Clone)/Text: " + text)); }

    /// <summary>
    /// The boat is looked up by name on every use, so it always refers to the current scene's
    /// object.
    /// </summary>
    static Transform Boat { get { return GameObject.Find("Boat").transform; } }

    /// <summary>The child of that name; Find on a placeholder would make a missing one.</summary>
    static Transform Child(Transform parent, string name)
    {
        // Only direct children are scanned, and null comes back when none has the name.
        return Enumerable.Range(0, parent.childCount).Select(parent.GetChild).FirstOrDefault(c => c.name == name);
    }

    /// <summary>
    /// A fresh port shows the attack formation, with one boat child for each term.
    /// </summary>
    [Fact]
    public void PortShowsBothFormationsAndASaveReplacesTheLocalOne()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            Assert.Equal(game.Data.attackTerms.Count, Boat.childCount);
            Assert.NotNull(Child(Boat, "10002_1_" + id));
            // The first click switches to defence; the second is refused with a tip, because that
            // formation is already shown.
            game.Do("click UICanvas/btn_deffend");
            game.Do("click UICanvas/btn_deffend");
            Tip(game, "已经加载当前阵型");
            // Reset takes the soldiers off, and the save, once confirmed, replaces only the
            // defence formation being shown.
            game.Do("click BottomCanvas/btn_reset");
            game.Do("click BottomCanvas/btn_save");
            Ok(game);
            Tip(game, "保存成功");
            Assert.Equal(7, game.Data.defendTerms.Count);
            // The soldier is gone from defence but still in attack, so the two formations are
            // saved separately.
            Assert.DoesNotContain(game.Data.defendTerms, t => t.code == id);
            Assert.Contains(game.Data.attackTerms, t => t.code == id);
        }
    }

    /// <summary>
    /// Quick feeding first checks whether any mood is missing, then checks gold, and asks for
    /// confirmation only after that.
    /// </summary>
    [Fact]
    public void QuickEatPricesTheMissingMoodChecksGoldAndAHullTemplateEmptiesTheBoat()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            // Every mood is full, so the first click is refused.
            game.Do("click UICanvas/btn_AkeyToEat");
            Tip(game, "它们现在很开心，不用吃饭");
            // Mood at 12 leaves 8 points missing, which is priced at 40 gold. With 39 gold the
            // click is refused before any box opens.
            game.Data.propArmData[id].mood = 12;
            game.Data.player.gold = 39;
            game.Do("click UICanvas/btn_AkeyToEat");
            Tip(game, "金币不够无法加满船员心情");
            game.Data.player.gold = 40;
            game.Do("click UICanvas/btn_AkeyToEat");
            Asks(game, "加满全船小兵的开心值需要消耗40金币,是否喂饱它们?");
            Ok(game);
            Tip(game, "全船小兵心情愉悦");
            Assert.Equal(20, game.Data.propArmData[id].mood);
            // After the feed the gold label reads 20000, even though gold had been set to 40
            // before it.
            Assert.Equal("20000", game.Find<Text>("UICanvas/_gold").text);

            // The fifth tab lists hull templates. Choosing one and confirming strips the boat down
            // to the template's 7 parts.
            game.Do("click BottomCanvas/toggle_5");
            game.Do("click BottomCanvas/content_1/boat_1");
            Ok(game);
            Assert.Equal(7, Boat.childCount);
            Assert.Null(Child(Boat, "10002_1_" + id));
            // With no soldier aboard, quick feeding is refused.
            game.Do("click UICanvas/btn_AkeyToEat");
            Tip(game, "船上没有小兵!");
        }
    }

    /// <summary>
    /// Redeeming first gives the player a second template to pick and then cancel.
    /// </summary>
    [Fact]
    public void AHullTemplateCancelledIsNotTheOneSaved()
    {
        using (Game game = new Game())
        {
            Port(game, redeem: true);
            game.Do("click BottomCanvas/toggle_5");
            game.Do("click BottomCanvas/content_1/boat_2");
            game.Do("click UICanvas/MessageBox(Clone)/btn_cancel");
            // Cancelling the template keeps the current boat id, so the save sends nAttackBoadId.
            game.Do("click BottomCanvas/btn_save");
            Ok(game);
            Tip(game, "保存成功");
            Assert.Contains("\"boatid\":" + game.Data.nAttackBoadId + ",\"num\":", game.Screen); // the save's reply
        }
    }

    /// <summary>
    /// The second tab is the barracks list, and it is empty while every soldier sits on the boat.
    /// </summary>
    [Fact]
    public void BarracksListPlacesASoldierByLongPressAndSaveMarksItUsed()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            Transform content = GameObject.Find("BottomCanvas/content").transform;
            game.Do("click BottomCanvas/toggle_2");
            Assert.Equal(0, content.childCount);
            // Reset brings the soldier back into the list.
            game.Do("click BottomCanvas/btn_reset");
            Assert.NotNull(Child(content, "10002_1_" + id));
            // The pointer is set before the long press, so the soldier lands at world position (1,
            // 1, 0).
            Input.mousePosition = new Vector3(1068, 648, 0);
            game.Do("down BottomCanvas/content/10002_1_" + id);
            // A long press places the soldier once it has been held long enough, so the test waits
            // instead of asserting at once.
            game.Until(() => Child(Boat, "10002_1_" + id) != null);
            game.Frames(1);
            Assert.Null(Child(content, "10002_1_" + id));
            // isUsed is 2 while the soldier is placed but not yet saved, and a save turns it into
            // 1.
            Assert.Equal(2, game.Data.propArmData[id].isUsed);
            Assert.Equal(new Vector3(1, 1, 0), Child(Boat, "10002_1_" + id).position);
            game.Do("click BottomCanvas/btn_save");
            Ok(game);
            Tip(game, "保存成功");
            Assert.Equal(1, game.Data.propArmData[id].isUsed);
            Assert.Contains(game.Data.attackTerms, t => t.code == id && t.x == 1);
        }
    }

    /// <summary>
    /// The soldier is first returned to the barracks, so it can be chosen from the list.
    /// </summary>
    [Fact]
    public void BarracksRefuseALowMoodSoldierAndTheWarehouseGrowsForDiamonds()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            game.Do("click BottomCanvas/btn_reset");
            game.Do("click BottomCanvas/toggle_2");
            // With mood at 1, the long press is refused and nothing is placed.
            game.Data.propArmData[id].mood = 1;
            game.Do("down BottomCanvas/content/10002_1_" + id);
            Tip(game, "士兵心情太低,无法出战");
            Assert.Null(Child(Boat, "10002_1_" + id));

            // Expanding is confirmed first. The 21st slot costs 20 diamonds, taking 500 down to
            // 480, and the 22nd slot costs 40.
            game.Do("click BottomCanvas/btn_expand");
            Asks(game, "扩充第21格兵营需要消耗20钻石，是确定扩充？");
            Ok(game);
            Tip(game, "扩建成功");
            // The figure after the slash follows the new barracks capacity of 21.
            Assert.Equal("1/21", game.Find<Text>("BottomCanvas/_label").text);
            Assert.Equal("480", game.Find<Text>("UICanvas/_diamond").text);
            // With 39 diamonds against a price of 40, the refusal comes after the OK and not
            // before the box opens.
            game.Data.player.diamond = 39;
            game.Do("click BottomCanvas/btn_expand");
            Asks(game, "扩充第22格兵营需要消耗40钻石，是确定扩充？");
            Ok(game);
            Tip(game, "钻石不足！");

            // Cancelling leaves the port and returns to GsMain.
            game.Do("click BottomCanvas/btn_cancel");
            game.Until(() => Game.InScene("GsMain"));
        }
    }

    /// <summary>
    /// The redeem leaves two shield soldiers: one is placed on the boat and the other is kept in
    /// the barracks.
    /// </summary>
    [Fact]
    public void SoldierInfoAdvancesWithAnotherShieldOfTheSameLevel()
    {
        using (Game game = new Game())
        {
            int used = Port(game, redeem: true);
            // Single also checks that exactly one other shield exists.
            int kept = game.Data.propArmData.Values.Single(p => p.armid == 10002 && p.id != used).id;
            game.Do("click BottomCanvas/toggle_2");
            game.Do("click BottomCanvas/content/10002_1_" + kept);
            Assert.Equal("举盾张开结界，抵挡魔法攻击。", game.Find<Text>(Info + "desc").text);
            // Level 1 costs 1200 gold to advance.
            Assert.Equal("1200", game.Find<Text>(Info + "up_price/price").text);
            game.Data.player.gold = 1200;
            // Gold equal to the price is refused after OK; 1201 is accepted, so the gold has to
            // exceed the price.
            game.Do("click " + Info + "btn_up");
            Ok(game);
            Tip(game, "金币不够！");
            game.Data.player.gold = 1201;
            game.Do("click " + Info + "btn_up");
            Asks(game, "进阶需要消耗1200金币与一个同类型同等级小兵，是否选择进阶？");
            Ok(game);
            Tip(game, "进阶成功！");
            // Advancing spends the placed shield: it leaves the owned soldiers, both formations
            // and the boat.
            Assert.Equal(2, game.Data.propArmData[kept].level);
            Assert.False(game.Data.propArmData.ContainsKey(used));
            Assert.DoesNotContain(game.Data.attackTerms.Concat(game.Data.defendTerms), t => t.code == used);
            Assert.Null(Child(Boat, "10002_1_" + used));
            // The label shows 68800 after the advance, so it does not follow the 1201 that was set
            // locally.
            Assert.Equal("68800", game.Find<Text>("UICanvas/_gold").text);
        }
    }

    /// <summary>
    /// The soldier is freed first so that its info panel opens from the barracks list.
    /// </summary>
    [Fact]
    public void SoldierInfoRefusesFeedingWhenFullAdvancingAloneOrAtTheCapAndDismisses()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            game.Do("click BottomCanvas/btn_reset");
            game.Do("click BottomCanvas/toggle_2");
            game.Do("click BottomCanvas/content/10002_1_" + id);
            // Feeding at full mood is refused without a box.
            game.Do("click " + Info + "btn_eat");
            Tip(game, "它现在挺开心的，不用吃饭");
            // Advancing with no match asks first and only refuses after OK. At level 10 the cap
            // refuses straight away.
            game.Do("click " + Info + "btn_up");
            Ok(game);
            Tip(game, "兵营里没有同类型同等级的小兵！");
            game.Data.propArmData[id].level = 10;
            game.Do("click " + Info + "btn_up");
            Tip(game, "小兵等级已经达到上限！");

            // Unlike quick feeding, the info panel asks before it checks gold, so even 39 gold
            // gets the box.
            game.Data.propArmData[id].mood = 12;
            game.Data.player.gold = 39;
            game.Do("click " + Info + "btn_eat");
            Asks(game, "恢复开心值需要消耗40金币,是否加满心情?");
            Ok(game);
            Tip(game, "金币不够无法加满船员心情");
            game.Data.player.gold = 40;
            game.Do("click " + Info + "btn_eat");
            Ok(game);
            Tip(game, "吃饭成功，它很开心");
            Assert.Equal(20, game.Data.propArmData[id].mood);

            // Dismissing asks first, then removes the soldier, closes the info form and drops the
            // soldier from the defence boat.
            game.Do("click " + Info + "btn_delete");
            Asks(game, "解雇后[盾士]将消失,是否解雇?");
            Ok(game);
            Tip(game, "解雇成功");
            Assert.False(game.Data.propArmData.ContainsKey(id));
            Assert.False(Singleton<UIManager>.Instance.UIFormMap.ContainsKey("ArmInfoPanel"));
            game.Do("click UICanvas/btn_deffend");
            Assert.Equal(7, Boat.childCount);
            Assert.DoesNotContain(game.Data.defendTerms, t => t.code == id);
        }
    }

    /// <summary>
    /// These are the input helpers behind manual placing: DoMove while the pointer is held, the aim
    /// arrow with AngelMe, dragging with clickMove, grid snapping, the sea's colliders, and DragMe.
    /// </summary>
    [Fact]
    public void PlacingByHandDragsAimsSnapsAndDropsParts()
    {
        using (Game game = new Game())
        {
            int id = Port(game);
            // Placed by a long press, the soldier follows the held pointer (DoMove) and drops on release.
            game.Do("click BottomCanvas/btn_reset");
            game.Do("click BottomCanvas/toggle_2");
            game.Do("down BottomCanvas/content/10002_1_" + id);
            game.Until(() => Child(Boat, "10002_1_" + id) != null);
            GameObject soldier = Child(Boat, "10002_1_" + id).gameObject;
            // The pointer is held for one frame at the drop point and then released, so DoMove
            // moves the soldier there and removes itself.
            Input.SetMouseButton(0, true);
            Input.mousePosition = new Vector3(1068, 648, 0);
            game.Frames(1);
            Input.SetMouseButton(0, false);
            game.Frames(1);
            Assert.Equal(new Vector3(1, 1, 0), soldier.transform.position);
            Assert.Empty(soldier.GetComponents<DoMove>());

            soldier.AddComponent<BoxCollider2D>();
            GameObject arrow = GameObject.Find("UICanvas").transform.Find("Arrow").gameObject;
            // A tap on the soldier opens the aim arrow; the mouse to its left turns it round; OK closes.
            Input.mousePosition = Camera.main.WorldToScreenPoint(soldier.transform.position);
            Input.SetMouseButton(0, true);
            // OnMouseDown and OnMouseUp are sent by hand, because the test's input does not raise
            // them.
            soldier.SendMessage("OnMouseDown");
            game.Frames(1);
            Input.SetMouseButton(0, false);
            soldier.SendMessage("OnMouseUp");
            game.Frames(1);
            Assert.True(arrow.activeSelf);
            // While the arrow is up, IsClickArm stays false and no drag component is added.
            Assert.False(game.Data.IsClickArm);
            Assert.Empty(soldier.GetComponents<clickMove>());
            // A pointer left of the soldier flips its body, setting localScale.x to -1.
            Input.mousePosition = new Vector3(100, 540, 0);
            Input.SetMouseButton(0, true);
            game.Frames(1);
            Input.SetMouseButton(0, false);
            Assert.Equal(-1, soldier.transform.Find("body").localScale.x);
            game.Do("click UICanvas/Arrow/ok");
            // OK closes the arrow, sets IsClickArm and removes AngelMe, which allows dragging.
            Assert.False(arrow.activeSelf);
            Assert.True(game.Data.IsClickArm);
            Assert.Empty(soldier.GetComponents<AngelMe>());

            // Dragging keeps the grab offset; a plank snaps to the 0.55 grid on release.
            Vector3 start = soldier.transform.position;
            // The soldier is grabbed 10 pixels right of its centre, so the offset it keeps can be
            // checked.
            Input.mousePosition = Camera.main.WorldToScreenPoint(start) + new Vector3(10, 0, 0);
            Input.SetMouseButton(0, true);
            soldier.SendMessage("OnMouseDown");
            Input.mousePosition += new Vector3(108, 0, 0);
            game.Frames(2);
            Input.SetMouseButton(0, false);
            // Moving the pointer 108 pixels moved the soldier 1 world unit, offset included, so at
            // this camera 108 pixels equal one unit.
            Assert.Equal(start + new Vector3(1, 0, 0), soldier.transform.position);
            Transform plank = Boat.Find("10012_1_0");
            plank.gameObject.AddComponent<clickMove>();
            // Snapping on release rounds each axis to the nearest multiple of 0.55. For 0.6, 0.6 /
            // 0.55 ≈ 1.09 rounds to 1; for 0.3, 0.3 / 0.55 ≈ 0.55 also rounds to 1; so the plank
            // lands at (0.55, 0.55).
            plank.localPosition = new Vector3(0.6f, 0.3f, 0);
            plank.SendMessage("OnMouseUp");
            Assert.Equal(new Vector3(0.55f, 0.55f, 0), plank.localPosition);

            // The chest in the water blocks the save; any other part falling in leaves the boat.
            GameObject sea = GameObject.Find("Sea");
            // The test builds a Collision2D for the chest and sends it to the sea, which sets
            // isBoxInWater and blocks the save.
            Collision2D chest = new Collision2D { collider = Boat.Find("10000_1_0").gameObject.AddComponent<BoxCollider2D>() };
            sea.SendMessage("OnCollisionEnter2D", chest);
            game.Do("click BottomCanvas/btn_save");
            Ok(game);
            Tip(game, "宝箱不能放置水中");
            // The exit message clears the flag again.
            sea.SendMessage("OnCollisionExit2D", chest);
            Assert.False(Singleton<GsCreateBoat>.Instance.isBoxInWater);
            // A soldier that falls into the sea is destroyed, its isUsed goes back to 0, and it
            // reappears in the barracks list.
            sea.SendMessage("OnCollisionEnter2D", new Collision2D { collider = soldier.GetComponent<BoxCollider2D>() });
            game.Frames(1);
            Assert.True(soldier == null);
            Assert.Equal(0, game.Data.propArmData[id].isUsed);
            Assert.NotNull(Child(GameObject.Find("BottomCanvas/content").transform, "10002_1_" + id));

            // DragMe follows the pointer and hides its Image when the drag ends.
            DragMe drag = GameObject.Find("UICanvas").transform.Find("drag").gameObject.AddComponent<DragMe>();
            // The same screen x of 1068 maps to world x 1 for the dragged UI element as well.
            PointerEventData pointer = new PointerEventData(null) { position = new Vector2(1068, 540) };
            drag.OnBeginDrag(pointer);
            drag.OnDrag(pointer);
            drag.OnEndDrag(pointer);
            Assert.Equal(1f, drag.transform.position.x, 3);
            Assert.False(drag.transform.Find("Image").gameObject.activeSelf);
        }
    }
}
