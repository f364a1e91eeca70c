using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using TMPro;
using UIToolkit.UI;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using WOK.Animation;
using WOK.Data;
using WOK.Models;
using WOK.UI;

namespace WOK
{
    /// <summary>
    /// The start. Unity would load a scene holding one object per model, controller and view with
    /// their fields filled in; scenes are not written, so this builds those objects, connects their
    /// fields (by type, segues by their names), gives every UI field a blank UI object, shows
    /// SplashView and runs the frame loop with the console screen.
    /// </summary>
    public static class App
    {
        /// <summary>Segues whose field name does not name their target view.</summary>
        private static readonly Dictionary<string, string> SegueTargets = new()
        {
            ["segueToVarifySignupView"] = nameof(VerifySignupOTPView),
            ["segueToVerifyOTPView"] = nameof(VerifyForgetPasswordOTPView),
            ["segueToNextView"] = nameof(MainView),
            ["segueToPreviousView"] = nameof(OrganizationMainView),
            ["segueToBackView"] = nameof(MainView),
            ["FilterPopupView.segueToBackView"] = nameof(NearbyBusinessesView),
            ["OrganizationMainView.segueToPingDetailsView"] = nameof(OrganizationPingDetailsView),
            ["OrganizationPingDetailsView.segueToPingReportView"] = nameof(OrganizationPingReportView),
            ["OrganizationPingReportView.segueToPingDetailsView"] = nameof(OrganizationPingDetailsView),
            ["OrganizationPingReportView.segueToPingReportSuccessView"] = nameof(OrganizationPingReportSuccessView),
            ["segueToManageNotificationsView"] = nameof(ManagePushNotificationsView),
            ["segueToSettingsView"] = nameof(SettingView),
            ["segueToDismissView"] = null,
        };

        /// <summary>Views shown over the view that opens them, which stays visible.</summary>
        private static readonly string[] Popups = { nameof(PingReportSuccessView), nameof(OrganizationPingReportSuccessView) };

        /// <summary>Objects the scene keeps inactive until the app shows them.</summary>
        private static readonly string[] Inactive = { "SendPingView.pingImage", "SendPingBusinessView.pingImage" };

        /// <summary>The options the scene gives dropdowns that the code never fills.</summary>
        private static readonly Dictionary<string, string[]> DropdownOptions = new()
        {
            ["FindBrickView.findBrickDropdown"] = new[] { "Ping ID", "Email", "Occasion" },
        };

        /// <summary>How many objects the scene puts in a list field.</summary>
        private static readonly Dictionary<string, int> ListCounts = new()
        {
            ["otpInputs"] = 6, ["findBrickPanels"] = 3, ["pingsScrollViews"] = 3, ["balloonsObject"] = 3, ["giftAroundObject"] = 5,
        };

        /// <summary>The cells each list is made from, and the state of a ping cell by its list.</summary>
        private static readonly Dictionary<string, Type> ListCells = new()
        {
            ["NearbyBusinessesView.businessList"] = typeof(UIBusinessDetailsCell),
            ["GalleryView.mainCategoryList"] = typeof(UiCategoryItemCell),
            ["BusinessGalleryView.galleryImageList"] = typeof(UIBusinessGalleryImageCell),
            ["EventReminderView.remindersList"] = typeof(UIEventReminderCell),
            ["PurchaseView.payAsYouGoList"] = typeof(UIPayAsYouGoPackageCell),
            ["PurchaseView.subscriptionList"] = typeof(UISubscriptionPackageCell),
            ["GallerySubCategoryView.galleryImageList"] = typeof(UiCategoryImageCell),
            ["GalleryCategoryView.subCategoryList"] = typeof(UISubCategoryImageCell),
            ["GalleryCategoryView.galleryImageList"] = typeof(UiCategoryImageCell),
            ["SendPingBusinessView.receiversList"] = typeof(UIReceiverCell),
            ["NotificationsView.notificationList"] = typeof(UINotificationCell),
            ["MyPingDetailsView.ownedPingList"] = typeof(UIPingCell),
            ["MyPingDetailsView.giftedPingList"] = typeof(UIPingCell),
            ["MyPingDetailsView.receivedPingList"] = typeof(UIPingCell),
        };

        private static readonly Dictionary<string, Status> PingCellStates = new()
        {
            ["ownedPingList"] = Status.OWNED, ["giftedPingList"] = Status.GIFTED, ["receivedPingList"] = Status.RECEIVED,
        };

        /// <summary>The menus the side menu and the bottom menu offer, in their order (the side menu's sixth, payments, is hidden by UISideMenu.Init).</summary>
        private static readonly Menu.MenuType[] SideMenus =
        {
            Menu.MenuType.WOK, Menu.MenuType.MYPROFILE, Menu.MenuType.SENDGIFT, Menu.MenuType.MYPINGS, Menu.MenuType.FINDPING, Menu.MenuType.PURCHASE,
            Menu.MenuType.EVENTREMINDER, Menu.MenuType.NOTIFICATION, Menu.MenuType.SCAN, Menu.MenuType.AREXPERIANCE, Menu.MenuType.SETTINGS,
        };

        private static readonly Menu.MenuType[] BottomMenus =
        {
            Menu.MenuType.WOK, Menu.MenuType.SENDGIFT, Menu.MenuType.MYPINGS, Menu.MenuType.FINDPING, Menu.MenuType.SETTINGS,
        };

        /// <summary>The scene's objects: one per model, controller and view.</summary>
        public static readonly Dictionary<Type, MonoBehaviour> Objects = new();

        public static void Main(string[] args)
        {
            Start();
            ConsoleScreen.Run();
        }

        /// <summary>
        /// Points the app at the server of the setting WOK_API_URL, builds the scene and shows
        /// SplashView; the frame loop then runs it.
        /// </summary>
        public static void Start()
        {
            string url = Environment.GetEnvironmentVariable("WOK_API_URL");
            if (string.IsNullOrEmpty(url)) url = "http://127.0.0.1:5080/";
            if (!url.EndsWith("/")) url += "/";
            Constant.ProductionURL = Constant.StagingURL = url;
            Constant.TermsAndConditionsURL = Constant.BaseUrl + "terms-and-conditions";
            Constant.PrivacyPolicyURL = Constant.BaseUrl + "privacy-policy";
            Constant.DeepLinkURL = Constant.BaseUrl + "open-app-v2";
            Constant.PrivatePingImageURL = url + "images/private-ping.png";
            Constant.ReportedPingImageURL = url + "images/reported-ping.png";

            Objects.Clear();
            SceneManager.Register("AR", () => BuildARScene(typeof(ARView), typeof(ARPingDetailsView), false));
            SceneManager.Register("BusinessAR", () => BuildARScene(typeof(BusinessARView), typeof(BusinessARPingDetailsView), true));
            Player.Load(BuildScene);
            Player.RunInitializeOnLoadMethods(typeof(App).Assembly);

            foreach (UIView view in Objects.Values.OfType<UIView>())
                view.SetVisible(false);

            UIView splash = (UIView)Objects[typeof(SplashView)];
            splash.ViewWillAppear();
            splash.SetVisible(true);
            splash.ViewAppeared();
        }

        private static void BuildScene()
        {
            var types = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericType)
                .ToList();
            var sceneTypes = types.Where(t => (t.Namespace == "WOK.Models" || t.Namespace == "WOK.Controllers" || typeof(UIView).IsAssignableFrom(t))
                                              && !types.Any(s => s.BaseType == t)).ToList();

            // The views sit in the storyboard, which ManageARModel turns off while AR shows.
            var storyBoard = new GameObject("StoryBoard");
            foreach (Type type in sceneTypes)
            {
                var root = typeof(UIView).IsAssignableFrom(type)
                    ? new GameObject(type.Name, typeof(RectTransform), typeof(Camera), typeof(Canvas))
                    : new GameObject(type.Name);
                if (typeof(UIView).IsAssignableFrom(type))
                    root.transform.SetParent(storyBoard.transform, false);
                Objects[type] = (MonoBehaviour)root.AddComponent(type);
            }
            ((ManageARModel)Objects[typeof(ManageARModel)]).storyBoard = storyBoard;

            foreach (MonoBehaviour behaviour in Objects.Values.ToList())
                Fill(behaviour);

            // The filter popup's and the pin popup's two toggles are one choice: the scene puts each pair in a toggle group.
            foreach (Type grouped in new[] { typeof(FilterPopupView), typeof(OpenPingModalView) })
            {
                var group = Objects[grouped].gameObject.AddComponent<ToggleGroup>();
                foreach (Toggle toggle in Objects[grouped].GetComponentsInChildren<Toggle>(true))
                    toggle.group = group;
            }

            // Each alert's button prototype calls ButtonTapped with itself, as the scene wires it; a copy calls it with the copy.
            var modal = (ModalView)Objects[typeof(ModalView)];
            UnityEventTools.AddObjectPersistentListener(modal.buttonPrototype.onClick, modal.ButtonTapped, modal.buttonPrototype);
            var openPingModal = (OpenPingModalView)Objects[typeof(OpenPingModalView)];
            UnityEventTools.AddObjectPersistentListener(openPingModal.buttonPrototype.onClick, openPingModal.ButtonTapped, openPingModal.buttonPrototype);

            // MyPingDetailsView's lists sit in the panels its dropdown turns on and off, in the dropdown's order.
            Transform myPings = Objects[typeof(MyPingDetailsView)].transform;
            foreach (var (list, panel) in new[] { ("ownedPingList", 0), ("giftedPingList", 1), ("receivedPingList", 2) })
                myPings.Find(list).SetParent(myPings.Find("pingsScrollViews" + panel), false);

            ((ModelsInitializer)Objects[typeof(ModelsInitializer)]).Models =
                Objects.Values.Where(o => o is IModel).Select(o => o.gameObject).ToList();

            foreach (Type animation in types.Where(t => t.IsSubclassOf(typeof(GiftAnimations))))
            {
                Type type = animation;
                Addressables.Register(type.Name.Replace("Animation", ""), parent =>
                {
                    var gift = new GameObject(type.Name);
                    gift.transform.SetParent(parent, false);
                    new GameObject("Background_Mesh").transform.SetParent(gift.transform, false);
                    Fill(gift.AddComponent(type));
                    return gift;
                });
            }
        }

        /// <summary>
        /// What an AR scene holds: the AR session, the session origin placing on planes, the placement
        /// indicator, and over them the wall, its ping details (each turning on the other) and the back
        /// button; linked to one another and to the app's models and controllers.
        /// </summary>
        private static IEnumerable<GameObject> BuildARScene(Type wallType, Type detailsType, bool businessAR)
        {
            var origin = new GameObject("AR Session Origin", typeof(ARRaycastManager), typeof(ARPlaneManager));
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var parts = new List<MonoBehaviour>
            {
                new GameObject("AR Session").AddComponent<ARSession>(), origin.GetComponent<ARRaycastManager>(), origin.GetComponent<ARPlaneManager>(),
                origin.AddComponent<PlaceOnPlane>(), origin.AddComponent<ARPlaceCube>(), new GameObject("PlacementIndicator").AddComponent<PlacementIndicator>(),
            };
            foreach (Type type in new[] { wallType, detailsType, typeof(ARSceneView) })
            {
                var view = new GameObject(type.Name, typeof(RectTransform));
                view.transform.SetParent(canvas.transform, false);
                parts.Add((MonoBehaviour)view.AddComponent(type));
            }
            MonoBehaviour wall = parts[^3], details = parts[^2];
            wallType.GetField("ARPingDetailsObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wall, details.gameObject);
            detailsType.GetField("ARViewObject", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(details, wall.gameObject);
            ((ARSceneView)parts[^1]).isBusinessAR = businessAR;
            foreach (MonoBehaviour part in parts)
                Objects[part.GetType()] = part;
            foreach (MonoBehaviour part in parts)
                Fill(part);
            foreach (MonoBehaviour part in parts)
                Objects.Remove(part.GetType());
            return new[] { parts[0].gameObject, origin, parts[5].gameObject, canvas };
        }

        /// <summary>Fills the serialized fields that a scene would fill, then those of what it made.</summary>
        private static void Fill(Component owner)
        {
            for (Type type = owner.GetType(); type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || (!field.IsPublic && !field.IsDefined(typeof(SerializeField))) || field.IsDefined(typeof(NonSerializedAttribute))
                        || typeof(Delegate).IsAssignableFrom(field.FieldType))
                        continue;

                    object value = field.GetValue(owner);
                    if (value is UnityEngine.Object unityObject ? unityObject != null : value is IList { Count: > 0 } || (value != null && value is not IList))
                        continue;

                    field.SetValue(owner, Make(owner, field.Name, field.FieldType));
                    if (Inactive.Contains(type.Name + "." + field.Name))
                        ((Component)field.GetValue(owner)).gameObject.SetActive(false);
                    if (DropdownOptions.TryGetValue(type.Name + "." + field.Name, out string[] options))
                        ((TMP_Dropdown)field.GetValue(owner)).AddOptions(options.ToList());
                }
            }

            // Each eye toggle shows the password field it is named for.
            foreach (FieldInfo field in owner.GetType().GetFields().Where(f => f.FieldType == typeof(PasswordVisibilityToggle)))
            {
                string prefix = field.Name.Replace("PasswordVisibilityToggle", "").Replace("PasswordToggle", "").Replace("Toggle", "");
                var input = owner.transform.Find((prefix.Length > 0 ? char.ToLower(prefix[0]) + prefix[1..] + "PasswordInputField" : "passwordInputField"));
                FieldInfo toggled = typeof(PasswordVisibilityToggle).GetField("passwordInputField", BindingFlags.Instance | BindingFlags.NonPublic);
                if (input != null && field.GetValue(owner) is PasswordVisibilityToggle toggle)
                {
                    UnityEngine.Object.DestroyImmediate(((Component)toggled.GetValue(toggle)).gameObject);
                    toggled.SetValue(toggle, input.GetComponentInChildren<TMP_InputField>(true));
                }
            }

            // Each edit button (xEditButton) unlocks its field (xInputField); MyProfileView's password field has one
            // that opens the change-password popup. The scene wires these buttons, as no handler of the view does.
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.Name.EndsWith("EditButton")))
                if (owner.transform.Find(field.Name.Replace("EditButton", "InputField"))?.GetComponent<UIInputField>() is { } edited)
                    ((Button)field.GetValue(owner)).onClick.AddListener(edited.EditInputFieldButtonTapped);
            if (owner is MyProfileView)
                ((Button)Make(owner.transform.Find("passwordInputField"), "passwordEditButton", typeof(Button))).onClick
                    .AddListener(owner.transform.Find("segueToChangePasswordPopupView").GetComponent<UISegue>().Perform);

            // A switch (the push notification setting, the animation's sound) is flipped by a button on it, as the scene wires it.
            if (owner.GetType().GetMethod("ToggleSprite") is { } flip)
                owner.gameObject.AddComponent<Button>().onClick.AddListener(flip.CreateDelegate<UnityAction>(owner));

            // A code screen's buttons start locked, as its Reset leaves them: the timer unlocks Resend, six digits Next/Confirm.
            if (owner.GetType().GetField("OTPTimer", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null)
                foreach (string locked in new[] { "resendButton", "nextButton", "confirmButton" })
                    if (owner.transform.Find(locked)?.GetComponent<Button>() is { } button)
                        button.interactable = false;

            // A package cell's purchase toggle button sits on its toggle: one tap flips the toggle, then reports it.
            if (owner.GetType().GetField("purchaseToggle", BindingFlags.Instance | BindingFlags.NonPublic) is { } purchase
                && owner.GetType().GetField("toggleButton", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(owner) is Toggle packageToggle)
            {
                UnityEngine.Object.Destroy(((Component)purchase.GetValue(owner)).gameObject);
                purchase.SetValue(owner, packageToggle.gameObject.AddComponent<UIPurchaseToggleButton>());
            }
        }

        private static object Make(Component owner, string name, Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) || type.IsArray)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (object item in MakeList(owner, name, element))
                    items.Add(item);
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }

            var shared = Objects.Values.Where(o => type.IsInstanceOfType(o)).Take(2).ToList();
            if (shared.Count == 1)
                return shared[0];

            if (type == typeof(UISegue))
                return MakeSegue(owner, name);
            if (type == typeof(UIList))
                return MakeUIList(owner, name);
            if (type == typeof(GameObject))
                return Child(owner, name).gameObject;
            if (type == typeof(Sprite))
                return Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
            if (type == typeof(Texture2D) || type == typeof(Texture))
                return new Texture2D(2, 2);
            if (type == typeof(Material) || type == typeof(AudioClip))
                return Activator.CreateInstance(type);
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                var asset = Activator.CreateInstance(type);
                JsonConvert.PopulateObject(Resources.Load<TextAsset>(type.Name).text, asset);
                return asset;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Type concrete = type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type == typeof(Graphic) ? typeof(Image) : type;
                if (concrete.IsAbstract || typeof(UIView).IsAssignableFrom(concrete))
                    return null;
                // A UIInputField sits on the input field it wraps: views read GetComponent<TMP_InputField>() of it.
                Component component = concrete == typeof(RectTransform) || concrete == typeof(Transform)
                    ? Child(owner, name)
                    : (owner is UIInputField && concrete == typeof(TMP_InputField) ? owner.gameObject : Child(owner, name).gameObject).AddComponent(concrete);
                if (component is Button)
                    Child(component, "Label").gameObject.AddComponent<TextMeshProUGUI>().text = name;
                if (component is ScrollRect scroll)
                    scroll.verticalScrollbar = Child(component, "Scrollbar Vertical").gameObject.AddComponent<Scrollbar>();
                int depth = 0;
                for (Transform parent = component.transform; parent != null; parent = parent.parent)
                    depth++;
                if (depth < 10)
                    Fill(component);
                // Every input field is one a person must fill (IsEmptied counts an optional one as empty);
                // password fields hide what is typed.
                if (component is UIInputField input)
                {
                    input.isMandatory = true;
                    if (name.Contains("assword"))
                        input.GetComponent<TMP_InputField>().contentType = TMP_InputField.ContentType.Password;
                }
                return component;
            }
            if (type.IsClass && type != typeof(string) && type.IsSerializable && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            return null;
        }

        private static IEnumerable<object> MakeList(Component owner, string name, Type element)
        {
            if (element == typeof(UISideMenuButton) || element == typeof(UIBottomMenuButton))
            {
                foreach (Menu.MenuType menu in element == typeof(UISideMenuButton) ? SideMenus : BottomMenus)
                {
                    var button = (Component)Make(owner, menu.ToString(), element);
                    element.GetField("bottomType").SetValue(button, menu);
                    yield return button;
                }
                yield break;
            }

            ListCounts.TryGetValue(name, out int count);
            for (int i = 0; i < count; i++)
                yield return Make(owner, name + i, element);
        }

        private static UISegue MakeSegue(Component owner, string name)
        {
            var segue = Child(owner, name).gameObject.AddComponent<UISegue>();
            if (!SegueTargets.TryGetValue(owner.GetType().Name + "." + name, out string target) && !SegueTargets.TryGetValue(name, out target))
                target = name.Replace("segueTo", "");
            segue.targetView = Objects.Values.OfType<UIView>().FirstOrDefault(v => v.GetType().Name == target);
            if (target != null && (target.EndsWith("PopupView") || Popups.Contains(target)))
                typeof(UISegue).GetField("popup", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(segue, true);
            return segue;
        }

        private static UIList MakeUIList(Component owner, string name)
        {
            var list = Child(owner, name).gameObject.AddComponent<UIList>();
            list.Prototypes = new List<MonoBehaviour>();
            if (ListCells.TryGetValue(owner.GetType().Name + "." + name, out Type cellType))
            {
                var cell = (MonoBehaviour)Make(list, cellType.Name, cellType);
                if (cell is UIPingCell pingCell)
                    pingCell.BrickState = PingCellStates[name];
                list.Prototypes.Add(cell);
            }
            return list;
        }

        private static Transform Child(Component owner, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(owner.transform, false);
            return child.transform;
        }
    }
}
