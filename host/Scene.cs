// The main scene in code, as the editor would have saved it: objects, components, the references
// between them and the UI events. It is built inactive and then activated, as Unity loads a scene.
using System.Reflection;
using MagneticScrollView;
using SimpleSQL;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the main scene entirely in code and returns its root. Build makes an inactive root and
/// lays out objects by slash-separated paths through O. It adds components and wires buttons,
/// toggles and input fields to the scripts' methods. Fill then gives every serialized field still
/// null a value, and the root is activated so the components start together, as on a scene load. A
/// path is both an object's place in the hierarchy and its identity, so two calls naming the same
/// path share one object and its components. Build resets the static state; Fill skips the pairs in
/// unset, and Child looks under home's substitute parent.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Every path O resolves starts here, and Fill, Value and Labels scan only below it, so the
    /// helpers work only once Build has set it.
    /// </summary>
    static GameObject root;
    // fields a saved scene leaves empty, where the script reads "unassigned" as a choice
    static readonly HashSet<(Component, string)> unset = new();
    /// <summary>
    /// Maps a component to the transform under which Child searches for, and creates, its missing
    /// objects, in place of the component's own transform; only the player script is entered.
    /// </summary>
    static readonly Dictionary<Component, Transform> home = new();

    /// <summary>Builds and activates the scene; returns its root, whose children the console's paths name.</summary>
    public static GameObject Build()
    {
        EngineLoop.Start();
        Application.version = "4.3.0";   // the player's version, as Player Settings give it
        // Both sets are emptied so a second Build does not skip or redirect fields by keys left
        // from components of an earlier build.
        unset.Clear();
        home.Clear();
        root = new GameObject("Main");
        // The root stays inactive while references are wired, so no component wakes on a
        // half-built scene; the single SetActive(true) at the end wakes them all.
        root.SetActive(false);
        string data = Application.persistentDataPath;

        // managers without a screen
        O("Camera", typeof(Camera), typeof(RaycastExample)).tag = "MainCamera";
        O("EventSystem", typeof(EventSystem));
        // All app-wide managers share one object, so when one of them has a field of another's
        // type, Value's same-object lookup finds it before it searches the scene.
        O("App", typeof(AppStatus), typeof(tuve), typeof(framerate), typeof(LoadOnActivate), typeof(ServiceConnectionManager),
            typeof(downloader), typeof(DownloadAll), typeof(uploader), typeof(upgrade), typeof(toast), typeof(notifications),
            typeof(GamingServices), typeof(FileDownloadWithProgress));
        // Db attaches a SimpleSQLManager with its file and schema resource, then the script that
        // uses it, to the same object. A manager field on that script then resolves to this
        // manager by Value's same-object rule, even though several managers exist in the scene.
        Db("Db", typeof(dbUser), data + "/user.db", "Db/user");
        O("Db", typeof(favourites));
        Db("Db/Srt", typeof(dbSrt), data + "/srt.db", "Db/srt");
        Db("Db/Company", typeof(dbCompany), data + "/company.db", "Db/company");
        Db("Db/Test", typeof(dbtest), data + "/dbtest.db", "");   // a scratch file: the self-test makes and wipes its tables

        // the body figure of the settings screen: a 3D object the camera's ray hits
        var body = C<clicktest2>("Body");
        C<gui_body>("Body").go = Off("Body/goBody");
        // Each part name yields a grey object with a collider that stays active, and a red object
        // with a collider that Off makes inactive.
        foreach (var p in new[] { "aivot", "silmat", "kasvot", "suu", "niska", "hartiat", "kasi_vasen", "kasi_oikea", "vatsa", "lantio", "jalat" })
        {
            O("Body/goBody/bodypart_" + p + "_grey", typeof(Collider));
            Off("Body/goBody/bodypart_" + p + "_red").AddComponent<Collider>();
        }

        var menu = C<MenuHandler>("Canvas");
        // C already added UIBlurOverlay, so listing it again here adds nothing; Need returns the
        // existing component.
        O("Canvas", typeof(Canvas), typeof(fps), typeof(UIBlurOverlay));
        // Fill would leave a Material null, because Value returns null for any UnityEngine.Object
        // that is not a GameObject, Sprite or Component, so the blur material is assigned here.
        C<UIBlurOverlay>("Canvas").blurMaterial = new Material();
        // Templates is inactive, so the prototypes under it never wake or render; Value and Seek
        // also keep them apart from live objects.
        Off("Canvas/Templates");
        O("Canvas/Bg", typeof(Image), typeof(BackgroundSwitcher));
        C<gui_bg>("Canvas/Bg").goBg = O("Canvas/Bg");
        foreach (var l in new[] { "lrPrograms", "lrTiming", "lrStatistics", "lrHelp", "lrPlayer", "lrLanguage", "lrRegister", "lrBuy" }) O("Canvas/" + l);
        // the settings screen wakes when first shown, after the body figure's Start
        Off("Canvas/lrSettings");
        Off("Canvas/goExiting").AddComponent<translator_bg>();
        // O creates the text together with its parent, and the parent, not the text, is what gets
        // hidden.
        O("Canvas/goAccountDeleted/txtAccountDeleted", typeof(TextMeshProUGUI)).transform.parent.gameObject.SetActive(false);
        foreach (var m in new[] { "MenuPlayer", "MenuPlayerBig", "MenuPlayerP", "goTermsExpired" }) O("Canvas/" + m);

        var set = C<settings>("Canvas/lrSettings");
        // InitVideo starts its coroutine before MenuHandler shows lrPlayer, so the player script sits
        // on an object that stays active; its controls are on lrPlayer
        var vp = C<vplayer>("Canvas/Player");
        // With this entry Child searches for the player's GameObject and UI fields under lrPlayer,
        // and makes them there, instead of under Canvas/Player.
        home[vp] = O("Canvas/lrPlayer").transform;
        var dlg = C<dialog>("Canvas/Dialog");
        C<translator_dialog>("Canvas/Dialog");

        // main menu: tabs switch screens on a user's click only, as ToggleUserClickFilter passes it on
        O("Canvas/MenuMain", typeof(gui_mainmenu), typeof(gui_topbar), typeof(FlagIcon), typeof(translator_generic), typeof(HorizontalLayoutGroup));
        // Each tab name is paired with the number passed to menu.select. The order also decides
        // which tab Group switches on first, here tglPrograms.
        var tabs = new (string, int)[] { ("tglPrograms", 3), ("tglTiming", 4), ("tglStatistics", 5), ("tglSettings", 2) };
        foreach (var (t, s) in tabs)
        {
            // The event is created before Fill, so Fill sees it as set and leaves it alone. s is a
            // fresh variable on each foreach pass, so each closure keeps its own number.
            var f = C<ToggleUserClickFilter>("Canvas/MenuMain/" + t);
            f.OnUserClickedOn = new ToggleUserClickFilter.ToggleClickEvent();
            f.OnUserClickedOn.AddListener(_ => menu.select(s));
            O("Canvas/MenuMain/" + t, typeof(tglColorChanger));
        }
        // The group object sits beside the toggles under MenuMain, because Group names toggles
        // relative to the group's parent.
        Group("Canvas/MenuMain/Tabs", tabs.Select(t => t.Item1).ToArray());
        Check("Canvas/MenuMain/tglHelp", _ => menu.HelpSelect());
        // the menu's translator names the tabs (_MENU_PROGRAMS ...); its other slots stay empty
        var tr = O("Canvas/MenuMain").GetComponent<translator_generic>();
        var menuTabs = new[] { "tglPrograms", "tglTiming", "tglStatistics", "tglSettings", "tglHelp" };
        // Worked case: n = 2 gives tglTiming, so txtText2 gets Canvas/MenuMain/tglTiming/txt and
        // key2 becomes _MENU_TIMING, since Substring(3) drops tgl. From n = 6 on, txtText n goes
        // to unset and stays null, while key6 to key16 are not listed and get an empty string from
        // Fill.
        for (int n = 1; n <= 16; n++)
            if (n > menuTabs.Length) unset.Add((tr, "txtText" + n));
            else { Set(tr, "txtText" + n, C<TextMeshProUGUI>("Canvas/MenuMain/" + menuTabs[n - 1] + "/txt")); Set(tr, "key" + n, "_MENU_" + menuTabs[n - 1].Substring(3).ToUpper()); }
        Click("Canvas/MenuMain/btnExit", dlg.Show);
        var up = C<upgrade>("App");
        // The update icon starts inactive; the upgrade script holds the reference and its click
        // handler.
        up.goUpdateIcon = Off("Canvas/MenuMain/goUpdateAvailable");
        up.txtUpgradeLabel = C<Text>("Canvas/MenuMain/goUpdateAvailable/txtUpgradeLabel");
        Click("Canvas/MenuMain/goUpdateAvailable", up.updateClick);
        foreach (var n in new[] { "txtMessage", "txtBack", "txtForward" }) O("Canvas/Dialog/goDialog/" + n, typeof(Text));
        Click("Canvas/Dialog/goDialog/btnBack", dlg.Back);
        Click("Canvas/Dialog/goDialog/btnStop", dlg.Close);

        // language screen
        O("Canvas/lrLanguage", typeof(gui_language));
        // k copies n because a for loop shares one variable across passes. Without the copy, every
        // button would call SelectLanguage with 16, the value n holds when the loop ends.
        for (int n = 1; n <= 15; n++) { int k = n; Click("Canvas/lrLanguage/btnLanguage" + k, () => set.SelectLanguage(k)); }

        // register screen: desktop and portrait views, the department picker in the loading view
        C<gui_register>("Canvas/lrRegister").goDesktop = O("Canvas/lrRegister/RegisterD");
        C<gui_register>("Canvas/lrRegister").goPortrait = O("Canvas/lrRegister/RegisterP");
        menu.RegisterD = C<register>("Canvas/lrRegister/RegisterD");
        menu.RegisterP = C<register>("Canvas/lrRegister/RegisterP");
        // Four buy buttons, in both register views and in both their email and no-license panels,
        // all send the buy state to menu.select.
        foreach (var v in new[] { "RegisterD", "RegisterP" })
            foreach (var w in new[] { "goEmail", "goNoLicense" })
                Click($"Canvas/lrRegister/{v}/{w}/btnBuy", () => menu.select((int)globals.eMainState.eBuy));
        var dep = C<departments>("Canvas/lrRegister/RegisterD/goLoading");
        O("Canvas/lrRegister/RegisterD/goLoading", typeof(translator_departments));
        // The department toggle is a template under the inactive Canvas/Templates, and dep holds
        // it as its prototype.
        dep.goDepartment = Tpl("Department", typeof(Toggle));
        // Only turning a department on calls dep.Click. The lambda captures the single departments
        // instance, unlike the Bound listeners further down, which pass the template's own
        // component.
        C<Toggle>("Canvas/Templates/Department").onValueChanged.AddListener(on => { if (on) dep.Click(); });
        O("Canvas/Templates/Department/Label", typeof(TextMeshProUGUI));
        O("Canvas/Templates/Department/Path", typeof(TextMeshProUGUI));
        dep.Parent = O("Canvas/lrRegister/RegisterD/goLoading/List").transform;
        Click("Canvas/lrRegister/RegisterD/goLoading/btnConfirm", dep.Click);
        Click("Canvas/lrRegister/RegisterD/goLoading/goBtnPrev", dep.ClicPrev);
        Click("Canvas/lrRegister/RegisterD/goLoading/goBtnBack", vp.BackClick);
        var lic = C<license>("Canvas/lrRegister/RegisterD/goNoLicense");
        // The settings screen's license field is created here, before Fill, and shared with the
        // license script. The final settings loop skips txtLic because it gets its own end-edit
        // listener further down.
        lic.txtLicKeySettings = C<TMP_InputField>("Canvas/lrSettings/txtLic");
        Edited("Canvas/lrRegister/RegisterD/goNoLicense/txtLicKey", _ => lic.Validate());

        // buy screen
        O("Canvas/lrBuy", typeof(iap), typeof(terms), typeof(BuyButtonsHider), typeof(translator_buy), typeof(translatorTerms), typeof(gui_terms));
        Click("Canvas/lrBuy/btnBack", vp.BackClick);

        // settings screen: every control reports to SettingsChange
        O("Canvas/lrSettings", typeof(gui_settings), typeof(translator_settings), typeof(validator), typeof(ShowHelp));
        var own = C<settingsOwnGroups>("Canvas/lrSettings");
        var times = C<SettingOwnTimes>("Canvas/lrSettings");
        // Each TogleMustHaveOneSelected sits on its own group object and receives its toggles one
        // by one through Set.
        var oneBody = O("Canvas/lrSettings/BodyGroups").AddComponent<TogleMustHaveOneSelected>();
        var oneGroup = O("Canvas/lrSettings/RandomGroups").AddComponent<TogleMustHaveOneSelected>();
        // Each random-group toggle is stored both as own.tglGroup n and as oneGroup.tgl n through
        // reflection, so those field names must exist publicly, or Set throws. Its listener runs
        // GroupChange before ValueChanged.
        for (int n = 1; n <= 16; n++)
        {
            var g = C<Toggle>("Canvas/lrSettings/tglRandomGroup" + n);
            Set(own, "tglGroup" + n, g);
            Set(oneGroup, "tgl" + n, g);
            g.onValueChanged.AddListener(_ => { own.GroupChange(); oneGroup.ValueChanged(); });
            // Only groups 1 to 8 have an own-time toggle, so SettingOwnTimes receives tglOwnTime1
            // to tglOwnTime8.
            if (n <= 8) Set(times, "tglOwnTime" + n, C<Toggle>("Canvas/lrSettings/tglTimingOwn" + n));
        }
        own.tglSitting = C<Toggle>("Canvas/lrSettings/tglRandomSitting");
        own.tglStanding = C<Toggle>("Canvas/lrSettings/tglRandomStanding");
        // one toggle per body group, shared with the figure: neck, upper body, forearms, midsection,
        // hips, legs, eyes, voice, mindfulness
        var parts = new (string, UnityAction)[] { ("niska", body.clickNiskahartiaseutu), ("hartiat", body.clickYlavartalo),
            ("kasi", body.clickKyynarvarret), ("vatsa", body.clickKeskivartalo), ("lantio", body.clickLantio), ("jalat", body.clickJalat),
            ("silmat", body.clickSilmat), ("suu", body.clickAanenhuolto), ("aivot", body.clickMindfulness) };
        // Worked case: n = 3 takes parts[2], ("kasi", body.clickKyynarvarret). tglBodyGroup3 fills
        // body.tgl_std_kasi and oneBody.tgl3, and a change calls that click before ValueChanged.
        // For n from 10 to 16 there is no toggle, so oneBody's tgl10 to tgl16 go to unset and stay
        // null.
        for (int n = 1; n <= 16; n++)
        {
            if (n > 9) { unset.Add((oneBody, "tgl" + n)); continue; }
            var g = C<Toggle>("Canvas/lrSettings/tglBodyGroup" + n);
            var (p, a) = parts[n - 1];
            Set(body, "tgl_std_" + p, g);
            Set(oneBody, "tgl" + n, g);
            g.onValueChanged.AddListener(_ => { a(); oneBody.ValueChanged(); });
        }
        // allowSwitchOff lets all three mode toggles be off, though Group still starts
        // tglRandomFav on.
        Group("Canvas/lrSettings/tab3", "tglRandomFav", "tglRandomGroups", "tglBodyGroups").allowSwitchOff = true;
        // tglTiming30, the first name, is the toggle Group switches on silently.
        Group("Canvas/lrSettings/Timing", "tglTiming30", "tglTiming45", "tglTiming60", "tglTiming75", "tglTiming90", "tglTiming120", "tglTimingOwn", "tglTimingOff");
        Group("Canvas/lrSettings/Encoding", "tglQualityH264", "tglQualityVP8", "tglQualityH265");
        Group("Canvas/lrSettings/Quality", "tglQualityHigh", "tglQualityMedium", "tglQualityLow");
        Group("Canvas/lrSettings/Background", "tglDarkmodeOff", "tglDarkmodeOn", "tglBgCustom");
        Group("Canvas/lrSettings/Music", "tglMusicOn", "tglMusicOff");
        Group("Canvas/lrSettings/Meeting", "tglMeetingOn", "tglMeetingOff");
        Group("Canvas/lrSettings/Sound", "tglNotificationMute", "tglNotificationDefault", "tglNotificationWaves", "tglNotificationBirds", "tglNotificationWhistle");
        // pages: the tabs and the random mode choose them; help reads which one is showing
        Page("Canvas/lrSettings/tglTabRemind", "Canvas/lrSettings/goSettingsRemind");
        Page("Canvas/lrSettings/tglTabRepeat", "Canvas/lrSettings/goSettingsRepeat");
        Page("Canvas/lrSettings/tglTabModify", "Canvas/lrSettings/goSettingsModify");
        // Group turns tglTabRemind on without notification, so no tab listener runs while
        // building.
        Group("Canvas/lrSettings/Tabs", "tglTabRemind", "tglTabRepeat", "tglTabModify");
        Page("Canvas/lrSettings/tglRandomFav", "Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatFavourites");
        Page("Canvas/lrSettings/tglRandomGroups", "Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatGroups");
        Page("Canvas/lrSettings/tglBodyGroups", "Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatBody");
        // The body page's goEnable receives the figure's goBody, which Off left inactive.
        C<goEnable>("Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatBody").goToEnable = O("Body/goBody");
        Click("Canvas/lrSettings/btnTimingOwn", set.TimingOwnClick);
        Click("Canvas/lrSettings/btnTimingOwnLeft", set.TimingOwnLeft);
        Click("Canvas/lrSettings/btnTimingOwnRight", set.TimingOwnRight);
        Click("Canvas/lrSettings/btnBgLeft", set.bgLeft);
        Click("Canvas/lrSettings/btnBgRight", set.bgRight);
        Click("Canvas/lrSettings/btnChangeEmail", set.changeEmail);
        Click("Canvas/lrSettings/btnDeleteAccount", set.DeleteAccountAsk);
        Off("Canvas/lrSettings/goDeleteAccount");
        Click("Canvas/lrSettings/goDeleteAccount/btnDelete", set.DeleteAccount);
        Click("Canvas/lrSettings/goDeleteAccount/btnCancel", set.DeleteAccountCancel);
        // The settings screen's language buttons use SelectLanguage2, not the SelectLanguage of
        // the language screen; k again copies n for each button.
        for (int n = 1; n <= 15; n++) { int k = n; Click("Canvas/lrSettings/btnLanguage" + k, () => set.SelectLanguage2(k)); }
        // Editing the license in settings runs the settings check first and the license script's
        // check second.
        Edited("Canvas/lrSettings/txtLic", _ => { set.LicValidate(); lic.ValidateSettings(); });
        // the label shares its name with the field of the own interval
        O("Canvas/lrSettings").GetComponent<translator_settings>().txtTimingOwn = C<TextMeshProUGUI>("Canvas/lrSettings/tglTimingOwn/labTimingOwn");

        // programs screen: group tiles, favourites tab with the favourite lists and sharing
        O("Canvas/lrPrograms", typeof(gui_programs), typeof(translator_programs), typeof(areaScaler), typeof(DownloadProgress), typeof(downloadIconHandler), typeof(ShowHelp));
        // exloader shares lrPrograms with the scripts above, and its scroll view, content parent
        // and group toggle group are assigned before Fill.
        var ex = C<exloader>("Canvas/lrPrograms");
        ex.myScrollRect = C<ScrollRect>("Canvas/lrPrograms/Scroll");
        ex.Parent = O("Canvas/lrPrograms/Scroll/Content").transform;
        ex.tglGroup = C<ToggleGroup>("Canvas/lrPrograms/goGroups");
        // Each toggle's group is set directly rather than through Group, so none is switched on
        // inside the loop. k keeps each toggle's own number for GroupClick.
        for (int n = 1; n <= 16; n++)
        {
            int k = n;
            var g = C<Toggle>("Canvas/lrPrograms/goGroups/tglGroup" + k);
            g.group = ex.tglGroup;
            g.onValueChanged.AddListener(_ => ex.GroupClick(k));
            Set(ex, "tglGroup" + k, g);
        }
        // The first group is switched on silently, so GroupClick does not run during the build.
        C<Toggle>("Canvas/lrPrograms/goGroups/tglGroup1").SetIsOnWithoutNotify(true);
        // tglTabGroups starts on, and its handler runs only when a tab becomes on.
        Group("Canvas/lrPrograms/Tabs", "tglTabGroups", "tglTabFavourites");
        Check("Canvas/lrPrograms/tglTabGroups", on => { if (on) ex.TabGroupsClick(); });
        Check("Canvas/lrPrograms/tglTabFavourites", on => { if (on) ex.TabFavouritesClick(); });
        // The tile template carries its button, icon, favourite star and scroll pass-through, and
        // exloader keeps it and the filler as prototypes.
        var tile = Tpl("Tile", typeof(Button), typeof(exIcon), typeof(favourite_Icon), typeof(scrollpass));
        ex.goTemplate = tile;
        ex.goTemplateFiller = Tpl("Filler");
        O("Canvas/Templates/Tile/labNumber", typeof(TextMeshProUGUI));
        O("Canvas/Templates/Tile/labName", typeof(TextMeshProUGUI));
        O("Canvas/Templates/Tile/ExImage", typeof(Image));
        // The click listener is bound to the template's own exIcon instance.
        tile.GetComponent<Button>().onClick.AddListener(tile.GetComponent<exIcon>().click);
        // The tile hands its scroll events to the programs list's main ScrollRect.
        tile.GetComponent<scrollpass>().MainScroll = ex.myScrollRect;
        var star = tile.GetComponent<favourite_Icon>();
        star.tglIcon = C<Toggle>("Canvas/Templates/Tile/tglIcon");
        // Bound closes Star over this star, so a change calls Star(star, on). StateChange then
        // runs only while the icon is the EventSystem's selected object, which a change made in
        // code does not produce.
        star.tglIcon.onValueChanged.AddListener(Bound(star, nameof(Star)));
        C<exinstructions>("Canvas/Templates/Tile/Instructions").labNumber = C<TextMeshProUGUI>("Canvas/Templates/Tile/labNumber");

        const string fav = "Canvas/lrPrograms/goFavourites";
        var fl = C<FavouriteList>(fav);
        fl.Parent = O(fav + "/Lists").transform;
        fl.toggleGroup = C<ToggleGroup>(fav + "/Lists");
        // The favourite-list template's toggle joins the Lists toggle group, so selecting one list
        // turns another off.
        fl.goTemplate = Tpl("FavouriteList", typeof(FavouriteListItem));
        C<Toggle>("Canvas/Templates/FavouriteList").group = fl.toggleGroup;
        foreach (var n in new[] { "Label", "Id", "Code" }) O("Canvas/Templates/FavouriteList/" + n, typeof(TextMeshProUGUI));
        var item = fl.goTemplate.GetComponent<FavouriteListItem>();
        item.labId = C<TextMeshProUGUI>("Canvas/Templates/FavouriteList/Id");
        // The list item's name label points at the favourites panel's single label, outside the
        // template.
        item.labFavouriteListName = C<TextMeshProUGUI>(fav + "/labFavouriteListName");
        // A change calls ListItem with the template's own item, and only turning a list on calls
        // FavouriteListItemClick.
        fl.goTemplate.GetComponent<Toggle>().onValueChanged.AddListener(Bound(item, nameof(ListItem)));
        Click(fav + "/btnNew", fl.NewFavouriteList);
        Click(fav + "/goDeleteButton", fl.DeleteClick);
        Click(fav + "/goIconEdit", fl.FavouriteNameEditClick);
        Click(fav + "/goIconEditing", fl.FavouriteNameEditingClick);
        Click(fav + "/btnSave", fl.SaveFavourite);
        var fx = C<favourites_list>(fav + "/Exercises");
        fx.goTemplate = Tpl("Favourite");
        fx.TemplateExName = C<TextMeshProUGUI>("Canvas/Templates/Favourite/ExName");
        fx.exImg = C<Image>("Canvas/Templates/Favourite/ExImage");
        fx.Parent = O(fav + "/Exercises/List").transform;
        // the receive and share dialogs lie over the screens, as DialogConfirm does; each closes itself on a screen change
        var rx = C<DialogFavouritelistNew>("Canvas/Receive");
        Click(fav + "/btnReceive", rx.btnClickShow);
        Off("Canvas/Receive/goDialog");
        Click("Canvas/Receive/goDialog/btnClose", rx.btnClickClose);
        Click("Canvas/Receive/goDialog/btnPaste", rx.btnCodeAddClick);
        var mp = C<mouse_paste>("Canvas/Receive/goDialog/txtCode");
        mp.txtField = C<TMP_InputField>("Canvas/Receive/goDialog/txtCode");
        var hover = C<EventTrigger>("Canvas/Receive/goDialog/txtCode");
        // The entries are read back as triggers[0] and triggers[1]. That holds only because the
        // component was just created with an empty list and enter is added before exit.
        hover.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerEnter });
        hover.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerExit });
        hover.triggers[0].callback.AddListener(_ => mp.OnEnter());
        hover.triggers[1].callback.AddListener(_ => mp.OnLeave());
        Edited("Canvas/Receive/goDialog/txtCode", _ => rx.CodeEditEnd());
        Click("Canvas/Receive/goDialog/goButtons/btnNew", rx.btnClickNew);
        Click("Canvas/Receive/goDialog/goButtons/AddButton", rx.btnClickAdd);
        var share = C<FavouriteListShare>("Canvas/Share");
        Click(fav + "/btnShare", share.ShowDialog);
        Off("Canvas/Share/goDialog");
        Click("Canvas/Share/goDialog/btnClose", share.CloseDialog);
        // The share dialog's code field is handed to FavouriteList, not to the share script.
        fl.txtFavouriteCode = C<TMP_InputField>("Canvas/Share/goDialog/txtFavouriteCode");
        var confirm = C<DialogConfirm>("Canvas/DialogConfirm");
        Click("Canvas/DialogConfirm/goDialog/btnConfirm", confirm.ConfirmClick);
        Click("Canvas/DialogConfirm/goDialog/btnCancel", confirm.CancelClick);
        foreach (var n in new[] { "labConfirm", "labCancel", "labDialog" }) O("Canvas/DialogConfirm/goDialog/" + n, typeof(TextMeshProUGUI));

        // timing screen: the carousel, repeat count, postpone
        O("Canvas/lrTiming", typeof(gui_timing), typeof(translatorTiming), typeof(ShowHelp));
        // timing shares lrTiming with its screen scripts; the carousel's playlist and MagHelper
        // sit on the Carousel object.
        var tm = C<timing>("Canvas/lrTiming");
        var pl = C<playlist>("Canvas/lrTiming/Carousel");
        pl.scroll = C<MagneticScrollRect>("Canvas/lrTiming/Carousel");
        pl.Parent = O("Canvas/lrTiming/Carousel/Content").transform;
        // The magnetic scroll's content is the same Content transform that the playlist uses as
        // its parent.
        pl.scroll.content = pl.Parent;
        pl.goTemplate = Tpl("CarouselItem", typeof(Button));
        foreach (var n in new[] { "labNumber", "labName", "labNameError", "labDuration" }) O("Canvas/Templates/CarouselItem/" + n, typeof(TextMeshProUGUI));
        O("Canvas/Templates/CarouselItem/image", typeof(Image));
        // Click adds listeners in argument order, so both the item and the play button call
        // StartSelectedVideo before exPlayClickMany.
        Click("Canvas/Templates/CarouselItem", pl.StartSelectedVideo, vp.exPlayClickMany);
        Click("Canvas/lrTiming/Carousel/goPlay", pl.StartSelectedVideo, vp.exPlayClickMany);
        var mag = C<MagHelper>("Canvas/lrTiming/Carousel");
        mag.magneticScrollView = pl.scroll;
        Click("Canvas/lrTiming/Carousel/goPrev", mag.Prev);
        Click("Canvas/lrTiming/Carousel/goNext", mag.Next);
        var cnt = C<ExCountSelector>("Canvas/lrTiming/ExCount");
        var change = new UnityAction[] { cnt.Change1, cnt.Change2, cnt.Change3, cnt.Change4, cnt.Change5, cnt.Change6, cnt.Change7 };
        // a copies the action for this pass, so tglExCount3 calls cnt.Change3. The toggle's value
        // is ignored, so switching a toggle off also calls its Change.
        for (int n = 1; n <= 7; n++) { var a = change[n - 1]; Check("Canvas/lrTiming/ExCount/tglExCount" + n, _ => a()); }
        var remind = C<gui_move_reminder>("Canvas/lrTiming/Postpone");
        Click("Canvas/lrTiming/Postpone/btnLeft", remind.Left);
        Click("Canvas/lrTiming/Postpone/btnRight", remind.Right);
        Click("Canvas/lrTiming/Postpone/btnDelay", tm.Delay);
        // k copies n, so btnDelay10 to btnDelay60, in steps of ten, call DelayMin with 10, 20 and
        // so on up to 60.
        for (int n = 10; n <= 60; n += 10) { int k = n; Click("Canvas/lrTiming/Postpone/btnDelay" + k, () => tm.DelayMin(k)); }
        Click("Canvas/lrTiming/Postpone/btnDelayHour", tm.DelayHour);
        Click("Canvas/lrTiming/btnSkip", tm.SkipNow);
        // the tooltip sits over every screen, so its Start (which hides it) runs at load, not at its first show
        var tip = C<Tooltip>("Canvas/Tooltip");
        // The tooltip's text key is set before Fill, so Fill leaves it alone.
        tip.txtKey = "_MOVE_REMINDER";
        Click("Canvas/lrTiming/btnInfo", tip.TooltipShow);

        // statistics screen: chart page and goals page
        O("Canvas/lrStatistics", typeof(gui_statistics), typeof(translator_statistics), typeof(ShowHelp));
        var st = C<statistics>("Canvas/lrStatistics");
        // Statistics uses the desktop register view, the same one the menu holds as RegisterD.
        st.Register = menu.RegisterD;
        Page("Canvas/lrStatistics/tglTabStatistics", "Canvas/lrStatistics/goStatistics");
        Page("Canvas/lrStatistics/tglTabGoals", "Canvas/lrStatistics/goGoals");
        Group("Canvas/lrStatistics/Tabs", "tglTabStatistics", "tglTabGoals");
        // C returns the same tglActivate both times, so the goals button switches on the goals tab
        // through SetSelected.
        C<tglActivate>("Canvas/lrStatistics/btnGoals").tglToggle = C<Toggle>("Canvas/lrStatistics/tglTabGoals");
        Click("Canvas/lrStatistics/btnGoals", C<tglActivate>("Canvas/lrStatistics/btnGoals").SetSelected);
        st.BarTemplateParent = O("Canvas/lrStatistics/goStatistics/Chart").transform;
        // The bar template is created under Templates, and its bars belong to the chart object.
        st.goBarTemplate = Tpl("Bar");
        O("Canvas/Templates/Bar/BarLabel", typeof(TextMeshProUGUI));
        O("Canvas/Templates/Bar/Bar", typeof(Image));
        O("Canvas/lrStatistics/goStatistics/txtStatTotal", typeof(Text));
        // tglScaleWeek starts on silently. A scale's listener runs SetScale and then Search only
        // when that scale turns on, so the one the group switches off does nothing.
        Group("Canvas/lrStatistics/Scale", "tglScaleWeek", "tglScaleMonth", "tglScaleYear");
        foreach (var s in new[] { "tglScaleWeek", "tglScaleMonth", "tglScaleYear" })
            Check("Canvas/lrStatistics/" + s, on => { if (on) { st.SetScale(); st.Search(); } });
        // the company controls under the objects statistics.cs shows by HR mode: the company choice and
        // Download in goHrField2, the department choice and its search in goHrDepartment within it,
        // the user count in UserCount
        const string hr = "Canvas/lrStatistics/goHrField2/", hrDep = hr + "goHrDepartment/";
        // Toggle names are relative to the group's parent, goHrField2, so the department toggle's
        // name carries goHrDepartment/. tglHrPersonal starts on.
        Group(hr + "Hr", "tglHrPersonal", "tglHrCompany", "goHrDepartment/tglHrDepartment");
        Check(hr + "tglHrPersonal", on => { if (on) st.GetPersonalReport(); });
        Check(hr + "tglHrCompany", on => { if (on) st.SelectCompanyUsage(); });
        Check(hrDep + "tglHrDepartment", on => { if (on) st.GetCompanyReport(); });   // the picker first while no search department is set
        Click("Canvas/lrStatistics/btnSearch", st.SearchClick);
        Click("Canvas/lrStatistics/goChangeDepartment", st.changeDepartment);
        Click(hrDep + "ChangeDepartment", st.changeDepartmentSearch);
        Click(hr + "btnDownload", st.DownloadCompanyReport);
        // These objects are only created, so the statistics fields that name them can find them by
        // name.
        foreach (var p in new[] { hr + "txtHrCaptionPersonal", hr + "txtHrCaptionCompany", hrDep + "txtHrCaptionDepartment", hrDep + "sDepartmenSearch",
            hrDep + "ChangeDepartment/txtSelectDepartment", "Canvas/lrStatistics/UserCount/txtHrCaptionUsers", "Canvas/lrStatistics/UserCount/labUsers" }) O(p);
        var gl = C<goals>("Canvas/lrStatistics/goGoals");
        Click("Canvas/lrStatistics/goGoals/btnGoalDay", gl.SetGoalDay);
        Click("Canvas/lrStatistics/goGoals/btnGoalWeek", gl.SetGoalWeek);
        Click("Canvas/lrStatistics/goGoals/btnGoalMonth", gl.SetGoalMonth);
        // tglDay starts on, as the first name in the goal group.
        Group("Canvas/lrStatistics/goGoals/Goal", "tglDay", "tglWeek", "tglMonth", "tglNo");

        // help layer: it reads which page of each screen is showing
        O("Canvas/lrHelp", typeof(gui_help), typeof(translator_help));
        // the help text in each layout gui_help chooses between
        foreach (var (l, t) in new[] { ("goDesktop", "txtHelp"), ("goLandscape", "txtHelpLandscape"), ("goPortrait", "txtHelpPortrait") }) O("Canvas/lrHelp/" + l + "/" + t);
        // help receives each screen's page objects by path. O returns the existing objects, so
        // help watches the very objects the tabs show and hide.
        var hp = C<help>("Canvas/lrHelp");
        hp.goLanguage = O("Canvas/lrLanguage");
        hp.goPrograms = O("Canvas/lrPrograms/goGroups");
        hp.goProgramsFavourites = O(fav);
        hp.goTiming = O("Canvas/lrTiming");
        hp.goStatistics = O("Canvas/lrStatistics/goStatistics");
        hp.goStatisticsGoals = O("Canvas/lrStatistics/goGoals");
        hp.goSettingsRemind = O("Canvas/lrSettings/goSettingsRemind");
        hp.goSettingsModify = O("Canvas/lrSettings/goSettingsModify");
        hp.goSettingsRepeatFavourites = O("Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatFavourites");
        hp.goSettingsRepeatGroups = O("Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatGroups");
        hp.goSettingsRepeatBody = O("Canvas/lrSettings/goSettingsRepeat/goSettingsRepeatBody");
        // its texts' keys, named as the fields are: sKeyProgramsFavourites is _HELP_PROGRAMS_FAVOURITES
        foreach (var f in typeof(help).GetFields().Where(f => f.Name.StartsWith("sKey")))
            f.SetValue(hp, "_HELP" + System.Text.RegularExpressions.Regex.Replace(f.Name.Substring(4), "([A-Z])", "_$1").ToUpper());
        Click("Canvas/lrHelp/goPrev", hp.PrevClick);
        // each screen's help overlay; programs and statistics have a second one for their second tab
        foreach (var (l, t) in new[] { ("lrPrograms", "tglTabFavourites"), ("lrStatistics", "tglTabGoals"), ("lrSettings", null), ("lrTiming", null) })
            if (t == null) unset.Add((C<ShowHelp>("Canvas/" + l), "tglEnable1"));
            else C<ShowHelp>("Canvas/" + l).tglEnable1 = C<Toggle>("Canvas/" + l + "/" + t);
        Click("Canvas/lrHelp/goNext", hp.NextClick);

        // player: controls in three layouts, the end screen with goal progress and replay
        O("Canvas/lrPlayer", typeof(gui_player), typeof(translator_player), typeof(exiconhandler), typeof(exinstructions));
        Off("Canvas/lrPlayer/goFadeExitButton");   // gui_player shows it
        unset.Add((O("Canvas/lrPlayer").GetComponent<exinstructions>(), "labNumber"));
        // The empty suffix, Big and P name the three layouts. Play and Pause both call
        // ChangePauseState, and Stop and Back both call BackClick.
        foreach (var s in new[] { "", "Big", "P" })
        {
            Click("Canvas/lrPlayer/btnPlay" + s, vp.ChangePauseState);
            Click("Canvas/lrPlayer/btnPause" + s, vp.ChangePauseState);
            Click("Canvas/lrPlayer/btnReplay" + s, vp.ReplayVideo);
            Click("Canvas/lrPlayer/btnStop" + s, vp.BackClick);
            Click("Canvas/lrPlayer/btnBack" + s, vp.BackClick);
        }
        Click("Canvas/lrPlayer/btnPausePlayer", vp.ChangePauseState);
        // Any slider value change, by drag or by code, calls vp.Seek.
        C<Slider>("Canvas/lrPlayer/bar2").onValueChanged.AddListener(_ => vp.Seek());
        C<Slider>("Canvas/lrPlayer/bar2Big").onValueChanged.AddListener(_ => vp.Seek());
        O("Canvas/lrPlayer/imgFade", typeof(Image), typeof(CanvasGroup));
        // MenuPlayer was made earlier, so the player only receives that existing object.
        vp.goMenuPlayer = O("Canvas/MenuPlayer");
        // The end screen starts hidden, and its buttons repeat the replay and back actions of the
        // layouts.
        Off("Canvas/lrPlayer/imgEndButtons");
        Click("Canvas/lrPlayer/imgEndButtons/btnReplay", vp.ReplayVideo);
        Click("Canvas/lrPlayer/imgEndButtons/btnBack", vp.BackClick);
        var more = C<gui_play_multiple>("Canvas/lrPlayer/imgEndButtons/PlayMore");
        Click("Canvas/lrPlayer/imgEndButtons/PlayMore/btnLeft", more.Left);
        Click("Canvas/lrPlayer/imgEndButtons/PlayMore/btnRight", more.Right);
        // PlayMore's play button runs more.Play and then vp.exPlayClickMany.
        Click("Canvas/lrPlayer/imgEndButtons/PlayMore/btnPlay", more.Play, vp.exPlayClickMany);
        O("Canvas/lrPlayer/imgEndButtons/Goal", typeof(GoalProgress));
        // the progress block, hidden while no goal is set; the animation at 100 % a picture
        C<ProgressBar>("Canvas/lrPlayer/imgEndButtons/Goal").MySlider = C<Slider>("Canvas/lrPlayer/imgEndButtons/Goal/GoProgress/ProgressSlider");
        foreach (var n in new[] { "labGoal", "labGoalBig", "labGoalPercentage" }) O("Canvas/lrPlayer/imgEndButtons/Goal/GoProgress/" + n, typeof(TextMeshProUGUI));
        // The Sprite branch of Value never reads its component, so passing null still gives a
        // named 1×1 sprite.
        C<Image>("Canvas/lrPlayer/imgEndButtons/Goal/goAnimation").sprite = (Sprite)Value(null, typeof(Sprite), "goalAnimation");
        C<CustomEndImage>("Canvas/lrPlayer/imgEndButtons/EndImage");
        C<subButtonChanger>("Canvas/lrPlayer/tglMute").toggle = C<Toggle>("Canvas/lrPlayer/tglMute");
        Click("Canvas/lrPlayer/goError/btnBack", vp.BackClick);
        // the downloader's error line is shown in the player's error panel
        C<downloader>("App").txtNetworkError = C<TextMeshProUGUI>("Canvas/lrPlayer/goError/txtNetworkError");
        // translator_player's favourite toggle is the player's tglFavourite object.
        O("Canvas/lrPlayer").GetComponent<translator_player>().tglFavourites = C<Toggle>("Canvas/lrPlayer/tglFavourite");

        // messages, popups and small widgets
        var mb = C<msgBox>("Canvas/MsgBox");
        Click("Canvas/MsgBox/goMsgBox", mb.msgBoxHide);
        O("Canvas/MsgBox/goMsgBox/txtMessage", typeof(TextMeshProUGUI));
        var pop = C<popup>("Canvas/lrSettings/btnPopup");
        // The popup's key is set before Fill, so the empty-string default does not overwrite it.
        pop.txtPopup = "_USE_YOUR_OWN_FAVOURITES";
        Click("Canvas/lrSettings/btnPopup", pop.DoPopup);
        var mo = C<mouseover>("Canvas/lrSettings/Info");
        O("Canvas/lrSettings/Info", typeof(translator_generic_old), typeof(gui_text_mirror), typeof(gui_toggle_mirror),
            typeof(DisabledClickController), typeof(toggleEnabler), typeof(toggleHider), typeof(ToggleColorChanger), typeof(Image));
        Click("Canvas/lrSettings/Info/btnEnter", mo.Enter);
        Click("Canvas/lrSettings/Info/btnExit", mo.Exit);
        var fa = C<txtFieldArrows>("Canvas/lrSettings/Info/Arrows");
        Click("Canvas/lrSettings/Info/Arrows/btnLeft", fa.LeftArrowClick);
        Click("Canvas/lrSettings/Info/Arrows/btnRight", fa.RightArrowClick);
        Edited("Canvas/lrSettings/Info/Arrows/txtField", _ => fa.OnChange());
        O("Canvas/lrSettings/Info/tglButton", typeof(Toggle), typeof(buttonTextChanger));
        // the own-interval widget: its toggle, translated and mirrored, enables the arrows' field
        var gto = O("Canvas/lrSettings/Info").GetComponent<translator_generic_old>();
        gto.txtText1 = C<Text>("Canvas/lrSettings/Info/tglSource/txtSource");
        gto.key1 = "_CUSTOMISE";
        for (int n = 2; n <= 5; n++) unset.Add((gto, "txtText" + n));
        O("Canvas/lrSettings/Info").GetComponent<toggleEnabler>().txtInput = C<TMP_InputField>("Canvas/lrSettings/Info/Arrows/txtField");

        // Fill runs only after all explicit wiring, since it touches only fields still null.
        // Labels follows so it can move the texts Fill made.
        Fill();
        Labels();
        // the flags are pictures
        var flags = O("Canvas/MenuMain").GetComponent<FlagIcon>();
        // saved hidden: FlagIcon shows the chosen language's flag once there is one
        foreach (var f in typeof(FlagIcon).GetFields())
        {
            // The cast assumes every public field of FlagIcon holds a GameObject. Fill has set
            // each one to a child found or made under that field's name.
            var g = (GameObject)f.GetValue(flags);
            // Each flag gets a 1×1 sprite named after its field.
            g.AddComponent<Image>().sprite = (Sprite)Value(flags, typeof(Sprite), f.Name);
            g.SetActive(false);
        }
        // after Fill: the screens' own controls exist now
        foreach (var f in typeof(settings).GetFields())
            if (f.GetValue(set) is Toggle t) t.onValueChanged.AddListener(_ => set.SettingsChange());
            else if (f.GetValue(set) is TMP_InputField i && f.Name != "txtLic") i.onEndEdit.AddListener(_ => set.SettingsChange());
        // Activation happens last, so every component wakes with all of its references in place.
        root.SetActive(true);
        return root;
    }

    // listeners inside templates are bound to the template's own component, so each copy calls its own
    static void ListItem(FavouriteListItem i, bool on) { if (on) i.FavouriteListItemClick(); }
    /// <summary>
    /// Star ignores on and acts only when the EventSystem exists and its selected object is this
    /// star's own toggle.
    /// </summary>
    static void Star(favourite_Icon f, bool on)
    {
        if (EventSystem.current && EventSystem.current.currentSelectedGameObject == f.tglIcon.gameObject) f.StateChange();
    }
    /// <summary>
    /// Bound finds a private static method of Scene by name and closes its first parameter over c,
    /// which gives a one-argument UnityAction&lt;bool&gt;. The method's first parameter must accept
    /// c's type, or CreateDelegate throws.
    /// </summary>
    static UnityAction<bool> Bound(Component c, string m) =>
        (UnityAction<bool>)Delegate.CreateDelegate(typeof(UnityAction<bool>), c, typeof(Scene).GetMethod(m, BindingFlags.NonPublic | BindingFlags.Static));

    // the object at a path under the root, made with its parents when missing; UI objects get a RectTransform
    static GameObject O(string path, params Type[] add)
    {
        // O walks the path one name at a time from root, following the first child of each name
        // and creating it when missing. Canvas/Tabs reuses Canvas and makes Tabs under it, so
        // sibling names must be unique.
        var t = root.transform;
        foreach (var n in path.Split('/'))
        {
            var c = t.Find(n);
            if (!c)
            {
                var go = new GameObject(n);
                go.transform.SetParent(t, false);
                // The test is on the whole path, so Canvas itself and everything under it get a
                // RectTransform, which takes the place of the plain Transform.
                if (path.StartsWith("Canvas")) go.AddComponent<RectTransform>();
                c = go.transform;
            }
            t = c;
        }
        // Need adds each listed type only when it is absent, so repeated calls on one path are
        // harmless.
        foreach (var ty in add) Need(t.gameObject, ty);
        return t.gameObject;
    }
    /// <summary>
    /// Off makes the object if needed and deactivates it, so it and its subtree start inactive.
    /// </summary>
    static GameObject Off(string path) { var g = O(path); g.SetActive(false); return g; }
    static T C<T>(string path) where T : Component => (T)Need(O(path), typeof(T));
    /// <summary>
    /// Need returns the object's existing component of that type, or adds one, so asking twice
    /// never yields a duplicate.
    /// </summary>
    static Component Need(GameObject go, Type t) => go.GetComponent(t) ?? go.AddComponent(t);
    static GameObject Tpl(string name, params Type[] add) => O("Canvas/Templates/" + name, add);

    static void Db(string path, Type t, string file, string schema)
    {
        // The manager is added before the script, and the file and schema are set before
        // activation wakes it.
        var m = C<SimpleSQLManager>(path);
        m.databaseFile = file;
        m.schemaResource = schema;
        O(path, t);
    }

    /// <summary>
    /// Listeners are added in the order given, and the button is made if it is missing.
    /// </summary>
    static void Click(string path, params UnityAction[] a) { var b = C<Button>(path); foreach (var x in a) b.onClick.AddListener(x); }
    static void Check(string path, UnityAction<bool> a) => C<Toggle>(path).onValueChanged.AddListener(a);
    static void Edited(string path, UnityAction<string> a) => C<TMP_InputField>(path).onEndEdit.AddListener(a);
    // a radio group beside its toggles, saved with the first one on
    static ToggleGroup Group(string path, params string[] toggles)
    {
        // The group lives at path, and its toggles are siblings named relative to its parent. For
        // Canvas/lrSettings/Music, dir is Canvas/lrSettings and tglMusicOn is switched on without
        // notification. At least one toggle name is required.
        var g = C<ToggleGroup>(path);
        var dir = path.Substring(0, path.LastIndexOf('/'));
        foreach (var t in toggles) C<Toggle>(dir + "/" + t).group = g;
        C<Toggle>(dir + "/" + toggles[0]).SetIsOnWithoutNotify(true);
        return g;
    }
    // a tab page shown while its toggle is on
    static void Page(string toggle, string page)
    {
        // The tabselect sits on the toggle and holds that toggle and the page object.
        var s = C<tabselect>(toggle);
        s.tgl = C<Toggle>(toggle);
        s.go = O(page);
    }
    /// <summary>
    /// Set looks the name up among the public fields of the runtime type, so a name built by
    /// concatenation, such as tglGroup16, must match a real field.
    /// </summary>
    static void Set(object o, string field, object v) => o.GetType().GetField(field).SetValue(o, v);

    // What a saved scene holds in each serialized field still empty: the app's shared components by
    // type (on the same object first, else the only one in the scene); UI objects as a descendant of
    // that name, made when missing; "" for strings; empty events, lists and curves.
    static void Fill()
    {
        // MenuHandler's assembly marks the app's own scripts; components from libraries are not
        // filled.
        var app = typeof(MenuHandler).Assembly;
        // Fill scans every app MonoBehaviour, inactive ones too, and each class from its own type
        // up to MonoBehaviour. DeclaredOnly lists each level's fields once, so private fields of
        // base classes are reached.
        foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == app))
            for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly
                        && f.GetValue(c) == null && !unset.Contains((c, f.Name)))
                        f.SetValue(c, Value(c, f.FieldType, f.Name));
    }

    static object Value(Component c, Type t, string name)
    {
        // Arrays become empty arrays of their element type, so the length is zero and never null.
        if (t == typeof(string)) return "";
        if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
        // A GameObject field becomes the descendant named after the field, or a new child of that
        // name.
        if (t == typeof(GameObject)) return Child(c, name);
        if (t == typeof(Sprite))
        {
            // A Sprite field gets a fresh 1×1 sprite named after the field.
            var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
            s.name = name;
            return s;
        }
        if (typeof(Component).IsAssignableFrom(t))
        {
            // The same object comes first: a field whose type the component's own object carries
            // always takes that component.
            var same = c.GetComponent(t);
            if (same) return same;
            // App types, Camera and Canvas are looked up across the scene. Exactly one candidate
            // must remain; with zero or several, the field stays null and a warning is logged.
            if (t.Assembly == c.GetType().Assembly || t == typeof(Camera) || t == typeof(Canvas))
            {
                // A candidate counts when it is outside all templates, or in the same template as
                // c. An exIcon field on a tile would therefore find only the Tile template's
                // exIcon.
                var all = root.GetComponentsInChildren(t, true).Where(x => Tpl(x) == null || Tpl(x) == Tpl(c)).ToArray();
                if (all.Length != 1) Debug.LogWarning($"scene: {c.GetType().Name}.{name} has {all.Length} candidates");
                return all.Length == 1 ? all[0] : null;
            }
            // Any other component type is added to the child named after the field. A TMP_Text
            // field gets a TextMeshProUGUI, since TMP_Text itself is abstract, and other abstract
            // types stay null.
            var k = t == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : t;
            return k.IsAbstract ? null : Need(Child(c, name), k);
        }
        // Plain classes with a parameterless constructor that are serializable, UnityEvents, or an
        // AnimationCurve get a fresh instance. A List field therefore becomes an empty list.
        if (!typeof(UnityEngine.Object).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null
            && (t.IsSerializable || typeof(UnityEventBase).IsAssignableFrom(t) || t == typeof(AnimationCurve)))
            return Activator.CreateInstance(t);
        // Anything else, such as a Material or a Texture, stays null.
        return null;
    }

    // the template a component belongs to, if any
    static Transform Tpl(Component c)
    {
        // Tpl climbs from c to the root and returns the ancestor, or c itself, whose parent is
        // named Templates. For Canvas/Templates/Tile/labNumber it returns Tile, and for a live
        // object null.
        for (var t = c.transform; t.parent; t = t.parent)
            if (t.parent.name == "Templates") return t;
        return null;
    }

    // a label made beside the toggle it names goes under that toggle, as a toggle's label is its child
    static readonly (string, string)[] label = { ("txtExGroup", "tglRandomGroup"), ("exGroup", "tglGroup"), ("txtEncoding", "tglQuality"),
        ("txtNotificationSound", "tglNotification"), ("txtSitting", "tglRandomSitting"), ("txtStanding", "tglRandomStanding"), ("tab", "tglTab"), ("txt", "tgl") };
    /// <summary>
    /// Each text takes the first table prefix that starts its name, so the specific pairs must come
    /// before the general txt/tgl pair. txtEncodingH264 looks for tglQualityH264, while txtMusicOn
    /// falls through to tglMusicOn.
    /// </summary>
    static void Labels()
    {
        foreach (var g in root.GetComponentsInChildren<Graphic>(true).Where(g => g is Text || g is TMP_Text))
        {
            // When no prefix matches, FirstOrDefault yields (null, null), and a null a means the
            // text stays where it is.
            var (a, b) = label.FirstOrDefault(p => g.name.StartsWith(p.Item1));
            // The search starts at the text's parent, so the toggle must be its sibling or lie
            // below its parent.
            var t = a == null ? null : Seek(g.transform.parent, b + g.name.Substring(a.Length));
            // The text moves only when the match carries a Toggle and the text itself is not a
            // Selectable.
            if (t && t.GetComponent<Toggle>() && !g.GetComponent<Selectable>()) g.transform.SetParent(t, false);
        }
    }

    // the first descendant of that name (breadth first, templates aside)
    static Transform Seek(Transform from, string name)
    {
        // The queue starts with from itself, whose name is never compared, so the result is always
        // a proper descendant.
        var q = new Queue<Transform>(new[] { from });
        while (q.Count > 0)
            foreach (Transform ch in q.Dequeue())
            {
                if (ch.name == name) return ch;
                if (ch.name != "Templates") q.Enqueue(ch);
            }
        return null;
    }

    // that descendant, else a new child
    static GameObject Child(Component c, string name)
    {
        // Searching starts from the component's home entry when one exists, else from its own
        // transform.
        var at = home.TryGetValue(c, out var h) ? h : c.transform;
        var found = Seek(at, name);
        if (found) return found.gameObject;
        var go = new GameObject(name);
        go.transform.SetParent(at, false);
        // A new child gets a RectTransform when the parent has one, so objects made under UI stay
        // UI.
        if (at is RectTransform) go.AddComponent<RectTransform>();
        return go;
    }
}
