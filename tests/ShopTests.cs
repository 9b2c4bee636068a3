/*
 * Drives the pizza shop through xUnit facts that feed it typed commands such as goto, press, hold,
 * release, click and wait, then check scene objects, game state and the lines the shop printed.
 * Run redirects the console around Shop.Run so that printed events like "sound", "created" and
 * "removed" can be asserted. Buy, SeatedGuest and NewPizza build common starting states on top of
 * Run. The helpers look objects up by name on each use, so they see whatever the scene holds at
 * that moment.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the shop that the start builds, with the player's typed commands.
public class ShopTests
{
    /// <summary>
    /// xUnit creates a new instance for every fact, so Shop.Open runs before each one.
    /// </summary>
    public ShopTests() => Shop.Open();

    /// <summary>
    /// These are looked up on every access rather than cached, so after a scene load they return
    /// the current objects.
    /// </summary>
    static GameManager gm => GameObject.Find("GameManager").GetComponent<GameManager>();
    static PlayerController player => GameObject.Find("Player").GetComponent<PlayerController>();
    static string FText => GameObject.Find("FText").GetComponent<Text>().text;
    /// <summary>
    /// The name must match exactly, so clones are counted under their "(Clone)" name.
    /// </summary>
    static int Count(string name) => Engine.objects.Count(o => o.name == name);

    // Runs the commands and returns what the start printed.
    static string Run(params string[] commands)
    {
        // The earlier writer is kept and restored after the commands, so output printed outside
        // Run is not captured.
        TextWriter console = Console.Out;
        StringWriter shown = new StringWriter();
        Console.SetOut(shown);
        foreach (string command in commands) Shop.Run(command);
        Console.SetOut(console);
        return shown.ToString();
    }

    static void Buy(params string[] items)
    {
        // Item names become button names: "dough" clicks doughButton and then doughYes.
        Run("goto pc", "press F", "click buyFoodButton");
        foreach (string item in items) Run("click " + item + "Button", "click " + item + "Yes");
        // The 60-second wait covers the delivery time that
        // BuyingChargesThePriceAndDeliversTheBoxAMinuteLater pins down, so the boxes are in the
        // mailbox when Buy returns.
        Run("click closeButton", "wait 60");
    }

    static NPCController SeatedGuest()
    {
        // The first guest arrives between 29.9 and 79.9 seconds, so 90 seconds leaves time to
        // arrive and sit. If no NPC exists, Find returns null and the next line throws.
        Run("wait 90");
        return GameObject.Find("NPC(Clone)").GetComponent<NPCController>();
    }

    // A pizza of the dough prefab, put where the test needs it.
    static Pizza NewPizza(Vector3 at)
    {
        // The first object of the dough box is used as the prefab. The clone is activated so that
        // it takes part even when its source is inactive.
        GameObject pizza = UnityEngine.Object.Instantiate(gm.doughBox.GetComponent<Box>().objectsInBox[0], at, Quaternion.identity);
        pizza.SetActive(true);
        return pizza.GetComponent<Pizza>();
    }

    [Fact]
    public void GuestsArriveAtTheDoorWhileATableIsFree()
    {
        // The second wait brings the clock to 79.9 seconds, so the guest arrives between those two
        // times.
        Assert.DoesNotContain("NPC", Run("wait 29.9"));
        Assert.Contains("created NPC(Clone)", Run("wait 50"));
    }

    [Fact]
    public void NoGuestArrivesWhileAllTablesAreFull()
    {
        // All four chairs of all three tables are marked taken, and the 80-second wait runs past
        // the first arrival time.
        foreach (Table t in new[] { gm.table1, gm.table2, gm.table3 })
            t.isChair1Free = t.isChair2Free = t.isChair3Free = t.isChair4Free = false;
        string shown = Run("wait 80");
        Assert.Contains("we wont spawn NPC cause there are no tables!", shown);
        Assert.Equal(0, Count("NPC(Clone)"));
    }

    [Fact]
    public void AGuestSitsOnTheFirstFreeChairAndStopsThere()
    {
        // With chairs 1 to 3 taken, the only free chair on table1 is chair4. The guest sits one
        // unit above it and is still there 5 seconds later.
        gm.table1.isChair1Free = gm.table1.isChair2Free = gm.table1.isChair3Free = false;
        NPCController guest = SeatedGuest();
        Vector3 seat = gm.table1.chair4.position + Vector3.up;
        Assert.Equal(seat, guest.transform.position);
        Assert.Equal(true, guest.am.parameters["sitting"]);
        Assert.False(gm.table1.isTableFree);
        Run("wait 5");
        Assert.Equal(seat, guest.transform.position);
    }

    [Fact]
    public void FAtASeatedGuestDropsOneNoteWithItsOrder()
    {
        // The second press must not drop another note, so exactly one paper clone exists.
        NPCController guest = SeatedGuest();
        Run("goto NPC(Clone)");
        Assert.Equal("Press 'F' to perfom an action!", FText);
        Assert.Contains("note: " + guest.pizza, Run("press F"));
        Run("press F");
        Assert.Equal(1, Count("paper(Clone)"));
    }

    [Fact]
    public void AGuestServedTheCookedPizzaItOrderedLeavesThroughTheDoor()
    {
        // A fixed seed makes the guest's order come out as PEPPERONI, which the toppings below
        // match.
        UnityEngine.Random.InitState(4);
        Buy("dough", "cheese", "pepperoni");
        // The dough collects ketchup, cheese and pepperoni, then cooks behind the closed door. The
        // 100-second wait passes the cooking time that APizzaCooksInTheClosedOvenOnly bounds
        // between 99 and 101 seconds.
        Run("goto mailbox", "press F", "goto ovenDoor", "press F",
            "goto doughBox(Clone)", "press F", "hold Q", "hold Mouse0", "goto ketchupMachine", "wait 0.1", "goto oven", "release Mouse0",
            "goto cheeseBox(Clone)", "press F", "hold Mouse0", "goto dough", "goto oven", "release Mouse0",
            "goto pepperoniBox(Clone)", "press F", "hold Mouse0", "goto dough", "goto oven", "release Mouse0", "release Q",
            "goto ovenDoor", "press F", "wait 100", "press F", "hold Q", "goto dough", "hold Mouse0");
        Pizza pizza = GameObject.Find("dough").GetComponent<Pizza>();
        Assert.True(pizza.cooked);
        NPCController guest = GameObject.Find("NPC(Clone)").GetComponent<NPCController>();
        Assert.Equal("PEPPERONI", guest.pizza);
        // Touching the guest with the held pizza serves it. The pizza disappears, the guest stands
        // after 1 second, frees its chair by 6 seconds and is gone by 11.
        Run("goto NPC(Clone)");
        Assert.True(guest.leaving);
        Assert.Null(GameObject.Find("dough"));
        Assert.Contains("NPC(Clone) animation sitting=False", Run("wait 1"));
        Run("wait 5");
        Assert.True(gm.table1.isChair1Free);
        Run("wait 5");
        Assert.DoesNotContain(guest.gameObject, Engine.objects);
    }

    [Fact]
    public void ARawOrAnotherPizzaLeavesTheGuestSeated()
    {
        // One pizza has the right type but is raw, the other is cooked but the wrong type. Neither
        // makes the guest leave, and both stay in the scene.
        NPCController guest = SeatedGuest();
        Pizza raw = NewPizza(guest.transform.position);
        raw.typeOfPizza = guest.pizza;
        Pizza other = NewPizza(guest.transform.position);
        other.cooked = true;
        other.typeOfPizza = "not " + guest.pizza;
        Run("wait 1");
        Assert.False(guest.leaving);
        Assert.Equal(2, Count("dough(Clone)"));
    }

    [Fact]
    public void ThePcOpensItsMenusAndClosesAgain()
    {
        Run("goto pc", "press F");
        Assert.True(gm.PC.activeSelf);
        // Tuples compare all three values at once: the menu frees and shows the cursor and turns
        // gm.pc off, and closing reverses all three.
        Assert.Equal((CursorLockMode.None, true, false), (Cursor.lockState, Cursor.visible, gm.pc.enabled));
        Run("click deliveriesButton", "click buyFoodButton", "click baconButton");
        Assert.True(gm.deliveries.activeSelf);
        Assert.NotNull(GameObject.Find("baconDialog"));
        Run("click baconNo");
        Assert.Null(GameObject.Find("baconDialog"));
        Run("click closeButton");
        Assert.False(gm.PC.activeSelf || gm.buyFood.activeSelf || gm.deliveries.activeSelf);
        Assert.Equal((CursorLockMode.Locked, false, true), (Cursor.lockState, Cursor.visible, gm.pc.enabled));
        // The lock is undone by hand to show that a Mouse0 click locks the cursor again.
        Cursor.lockState = CursorLockMode.None;
        Run("press Mouse0");
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void BuyingChargesThePriceAndDeliversTheBoxAMinuteLater()
    {
        string shown = Run("goto pc", "press F", "click buyFoodButton", "click pepperoniButton", "click pepperoniYes");
        // Starting from 1000, pepperoni costs 300 and leaves $700.
        Assert.Contains("moneyText: $700", shown);
        Assert.Contains("sound buySnd", shown);
        Assert.Null(GameObject.Find("pepperoniDialog"));
        // The box arrives at exactly 60 seconds: none at 59.9, one at 60. It stays parented under
        // boughtItems, and the mailbox text disappears within 2 seconds.
        Run("wait 59.9");
        Assert.Equal(0, Count("pepperoniBox(Clone)"));
        Run("wait 0.1");
        Assert.Same(gm.boughtItems, GameObject.Find("pepperoniBox(Clone)").transform.parent);
        Assert.True(gm.textMailbox.activeSelf);
        Run("wait 2");
        Assert.False(gm.textMailbox.activeSelf);
    }

    [Fact]
    public void APriceAboveTheMoneyShowsTheNoMoneyTextAndSendsNothing()
    {
        // 499 is less than the bacon price, so nothing is charged. The no-money text hides within
        // 1 second, and no box comes after 61 seconds.
        gm.money = 499;
        Run("goto pc", "press F", "click buyFoodButton", "click baconButton", "click baconYes");
        Assert.Equal(499, gm.money);
        Assert.True(gm.nomoneytext.activeSelf);
        Assert.Null(GameObject.Find("baconDialog"));
        Run("wait 1");
        Assert.False(gm.nomoneytext.activeSelf);
        Run("wait 60");
        Assert.Equal(0, Count("baconBox(Clone)"));
    }

    [Fact]
    public void AnUnknownItemDoesNothing()
    {
        Run("goto pc", "press F", "click buyFoodButton", "click cheeseButton");
        // gm.buy is called directly with "Cheese" while cheeseYes is selected. Money stays 1000,
        // the dialog stays open and no box is sent.
        EventSystem.current.currentSelectedGameObject = GameObject.Find("cheeseYes");
        gm.buy("Cheese");
        Run("wait 61");
        Assert.Equal(1000, gm.money);
        Assert.NotNull(GameObject.Find("cheeseDialog"));
        Assert.Equal(0, Count("cheeseBox(Clone)"));
    }

    [Fact]
    public void TheMailboxFreesTheDeliveredBoxesAtMostOnceASecond()
    {
        Buy("cheese");
        // The first press frees the box from the mailbox. An immediate second press prints
        // nothing, and a press 1 second later counts as use 2.
        string shown = Run("goto mailbox", "press F");
        Assert.Contains("mailbox animation use=1", shown);
        Assert.Contains("sound boxshake", shown);
        Assert.Null(GameObject.Find("cheeseBox(Clone)").transform.parent);
        Assert.Equal("", Run("press F"));
        Assert.Contains("use=2", Run("wait 1", "press F"));
    }

    [Fact]
    public void AFreedBoxOpensButOneInTheMailboxStaysShut()
    {
        Buy("cheese");
        // The prompt text is cleared first, so an empty FText shows that a box still in the
        // mailbox offers no action.
        gm.fText.text = "";
        Run("goto cheeseBox(Clone)", "press F");
        Assert.Equal("", FText);
        Assert.Equal(1, Count("cheeseBox(Clone)"));
        Run("goto mailbox", "press F", "goto cheeseBox(Clone)");
        Assert.Equal("Press 'F' to perfom an action!", FText);
        string shown = Run("press F");
        Assert.Contains("removed cheeseBox(Clone)", shown);
        Assert.Contains("shown cheese (3)", shown);
    }

    [Fact]
    public void AHandHoldsLooseFoodWhileItsButtonIsHeld()
    {
        // Holding E raises the left hand, and Mouse1 parents the ketchup to pickupLeft as a
        // kinematic body. Releasing Mouse1 drops it as a physics body again.
        Run("goto ketchupMachine", "hold E");
        Assert.True(player.leftHand.activeSelf);
        Run("hold Mouse1");
        GameObject ketchup = GameObject.Find("ketchup(Clone)");
        Assert.Same(player.pickupLeft.transform, ketchup.transform.parent);
        Assert.True(ketchup.GetComponent<Rigidbody>().isKinematic && player.holdingLeft);
        Run("release Mouse1");
        Assert.Null(ketchup.transform.parent);
        Assert.False(ketchup.GetComponent<Rigidbody>().isKinematic || player.holdingLeft);
    }

    [Fact]
    public void AHandTouchingTheMachineDispensesOnePerTouch()
    {
        // Holding Q for a second still dispenses only one ketchup. Releasing Q and holding it
        // again dispenses a second.
        Run("goto ketchupMachine", "hold Q", "wait 1");
        Assert.Equal(1, Count("ketchup(Clone)"));
        Run("release Q", "hold Q");
        Assert.Equal(2, Count("ketchup(Clone)"));
    }

    [Fact]
    public void ToppingsCountOnceAndNameThePizza()
    {
        // Two cheese boxes are bought, but the pizza counts 6 cheese, and every active cheese ends
        // up as its child.
        Buy("dough", "cheese", "cheese");
        Run("goto mailbox", "press F", "goto doughBox(Clone)", "press F", "press F", "press F",
            "hold Q", "goto ketchupMachine", "hold Mouse0", "goto dough", "release Mouse0", "release Q", "wait 1", "goto dough");
        Pizza pizza = GameObject.Find("dough").GetComponent<Pizza>();
        Assert.Equal((6, true), (pizza.cheese, pizza.hasKetchup));
        Assert.All(Engine.objects.Where(o => o.name == "cheese" && o.activeInHierarchy), c => Assert.Same(pizza.transform, c.transform.parent));
        Assert.Equal("Pizza: ECHEESE", FText);
    }

    [Fact]
    public void ALaterRecipeWinsAndNoneWithoutKetchup()
    {
        // The pizza is placed away from the shop's fixtures. With no ketchup, no type is set even
        // with toppings present.
        Pizza pizza = NewPizza(new Vector3(0, 1, -20));
        pizza.pepperoni = 5;
        pizza.cheese = 5;
        pizza.bolive = 7;
        Run("wait 0.1");
        Assert.Equal("", pizza.typeOfPizza);
        pizza.hasKetchup = true;
        Run("wait 0.1");
        // Black olives at 7 win over pepperoni and cheese at 5. Adding green peppers at 7 then
        // renames it, so the later recipe wins.
        Assert.Equal("BLACK OLIVES", pizza.typeOfPizza);
        pizza.gpepper = 7;
        Run("wait 0.1");
        Assert.Equal("GREEN PEPPERS", pizza.typeOfPizza);
    }

    [Fact]
    public void TheOvenDoorSwapsItsModelsAndSound()
    {
        string shown = Run("goto ovenDoor", "press F");
        Assert.True(gm.ovenDoorOpen && gm.ovenDoorOpened.activeSelf && !gm.ovenDoorClosed.activeSelf);
        Assert.Contains("sound openOven", shown);
        shown = Run("press F");
        Assert.False(gm.ovenDoorOpen || gm.ovenDoorOpened.activeSelf || !gm.ovenDoorClosed.activeSelf);
        Assert.Contains("sound closeOven", shown);
    }

    [Fact]
    public void APizzaCooksInTheClosedOvenOnly()
    {
        Vector3 oven = GameObject.Find("oven").transform.position;
        Pizza closed = NewPizza(oven);
        // In the closed oven the pizza is raw at 99 seconds and cooked at 101. With the door open,
        // it is still raw after 120 seconds.
        Run("wait 99");
        Assert.False(closed.cooked);
        Run("wait 2");
        Assert.True(closed.cooked);
        Run("goto ovenDoor", "press F");
        Pizza open = NewPizza(oven);
        Run("wait 120");
        Assert.False(open.cooked);
    }

    [Fact]
    public void HoldingZZoomsBothCameras()
    {
        Run("hold Z");
        // Child 0 of the main camera is the second camera. Both go from 60 to 30 while Z is held
        // and back to 60 on release.
        Assert.Equal((30f, 30f), (Camera.main.fieldOfView, Camera.main.transform.GetChild(0).GetComponent<Camera>().fieldOfView));
        Run("release Z");
        Assert.Equal((60f, 60f), (Camera.main.fieldOfView, Camera.main.transform.GetChild(0).GetComponent<Camera>().fieldOfView));
    }

    [Fact]
    public void ASecondEscapeWithinTheWindowLoadsTheShopAgain()
    {
        // A second Escape 1 second after the first reloads scene 0, and money returns from 5 to
        // 1000.
        gm.money = 5;
        Run("press Escape");
        Assert.True(player.quitText.activeSelf);
        Assert.Contains("scene 0 loaded", Run("wait 1", "press Escape"));
        Assert.Equal(1000, gm.money);
    }

    [Fact]
    public void EscapeTooSoonOrAfterTheWindowOnlyArmsThePrompt()
    {
        // An immediate second Escape does not reload, and by 4.3 seconds the prompt has hidden.
        // The next press only shows the prompt again.
        Assert.DoesNotContain("loaded", Run("press Escape", "press Escape", "wait 4.3"));
        Assert.False(player.quitText.activeSelf);
        Assert.DoesNotContain("loaded", Run("press Escape"));
        Assert.True(player.quitText.activeSelf);
    }

    [Fact]
    public void APasserByWalksRightAndIsGoneAfterTwentySeconds()
    {
        Transform walker = GameObject.Find("passerBy").transform;
        float x = walker.position.x;
        Run("wait 10");
        // 20 units in 10 seconds is 2 units per second, checked to one decimal place. The
        // passer-by is removed by 20.1 seconds.
        Assert.Equal(x + 20, walker.position.x, 1);
        Assert.Contains("removed passerBy", Run("wait 10.1"));
    }
}
