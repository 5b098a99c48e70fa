/*
 * Runs a model viewer for Unity. At start it loads shared asset bundles, then reads three CSV
 * tables that fill the character, weapon and attachment dropdowns and map each row key to the
 * names of its bundle files. UIFunction callbacks and key presses then call loadChara,
 * loadWeaponL/R or loadAttachment, and each of these goes through loadPrefab to load bundles from
 * basePath, instantiate a prefab and unload the bundles again. The current character, weapons and
 * attachment live in fields that all methods share. Animation commands send the same parameter to
 * the character's Animator and to every weapon that has one, so loadChara has to run before any of
 * them, because they read chara. The file also declares P/Invoke signatures for the Windows folder
 * and file dialogs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;
using System.IO;
using UnityEngine.UI;
using MU3;

/// <summary>
/// Sequential layout with the Auto charset passes these fields to SHBrowseForFolder in the order
/// they are declared, which is the field order of the native BROWSEINFO structure.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenDialogDir
{
    public IntPtr hwndOwner = IntPtr.Zero;
    public IntPtr pidlRoot = IntPtr.Zero;
    public string pszDisplayName;
    public string lpszTitle;
    public uint ulFlags;
    public IntPtr lpfn = IntPtr.Zero;
    public IntPtr lParam = IntPtr.Zero;
    public int iImage = 0;
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenDialogFile
{
}

public class DllOpenFileDialog
{
    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetOpenFileName([In, Out]
    OpenDialogFile ofn);

    [DllImport("Comdlg32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool GetSaveFileName([In, Out]
    OpenDialogFile ofn);

    /// <summary>
    /// Returns a PIDL for the chosen folder, or IntPtr.Zero when the dialog is cancelled.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern IntPtr SHBrowseForFolder([In, Out]
    OpenDialogDir ofn);

    /// <summary>
    /// Writes the file-system path for the PIDL into the caller's char buffer, which has to be
    /// large enough to hold it.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true, ThrowOnUnmappableChar = true, CharSet = CharSet.Auto)]
    public static extern bool SHGetPathFromIDList([In]
    IntPtr pidl, [In, Out]
    char[] fileName);
}

public class Main : MonoBehaviour
{

    // results

    public GameObject chara;
    /// <summary>
    /// weapon holds the character's default weapon from chara.csv. weaponL and weaponR hold weapons
    /// chosen in the dropdowns, and weaponR also receives attachments placed on the right mount.
    /// </summary>
    private GameObject weapon;
    private GameObject weaponL;
    private GameObject weaponR;
    private GameObject attachment;
    /// <summary>
    /// loadChara saves this so that loadAnimator(0) can restore the controller after an override
    /// has replaced it.
    /// </summary>
    private RuntimeAnimatorController originAnimator;
    /// <summary>
    /// The second SkinnedMeshRenderer under the character; LateUpdate writes the face decal offset
    /// into it.
    /// </summary>
    private SkinnedMeshRenderer charaFaceRender;
    private MotionEffectManager charaMotion;
    /// <summary>
    /// At 0 the face is left alone. Any other value makes LateUpdate apply a decal offset every
    /// frame.
    /// </summary>
    private int faceOverride = 0;

    // resources

    private String basePath;

    /// <summary>
    /// Keyed by the first CSV column. Each list holds the dependency bundle names that loadPrefab
    /// loads before the bundle named by the key. UIFunction turns dropdown indexes back into keys
    /// by their position in Keys.
    /// </summary>
    public Dictionary<String, List<string>> charaAssetsNames = new Dictionary<String, List<string>>();
    public Dictionary<String, List<string>> weaponAssetsNames = new Dictionary<String, List<string>>();
    public Dictionary<String, List<string>> attachmentAssetsNames = new Dictionary<String, List<string>>();
    /// <summary>
    /// Maps each character key to its default weapon key, or to null when that CSV cell is empty.
    /// </summary>
    public Dictionary<String, string> charaWeapon = new Dictionary<String, string>();

    // attachment

    public Dictionary<String, string> attachmentPosition = new Dictionary<String, string>();

    // animation

    public float speed;

    // Unity

    void Start()
    {
        // Every bundle path is basePath + file name, with no separator added, so this value needs
        // its trailing separator.
        basePath = FolderPicker.GetPath();
        // Shared bundles load first and stay loaded, which lets prefabs loaded later resolve their
        // references to them.
        loadCommonAssets();
        loadCharaCSV();
        loadWeaponCSV();
        loadAttachmentCSV();

        speed = 1;
        // Selects index 14. If that differs from the current value, Dropdown raises
        // onValueChanged, which can load that character.
        GameObject.Find("charaDropdown").GetComponent<Dropdown>().value = 14;
    }

    void loadCommonAssets() {
        // Only column 0 is read; each row names one bundle file under basePath.
        List<List<string>> data = CSVReader.ReadCSV(Application.streamingAssetsPath + "/data/common.csv");
        foreach (List<string> line in data)
        {
            AssetBundle.LoadFromFile(basePath + line[0]);
        }
    }

    /// <summary>
    /// Row layout: 0 is the key, 1 the display name, 2 the default weapon key, and 3–9 up to seven
    /// dependency bundle names; blank cells are skipped. GetRange(3, 7) needs at least 10 cells in
    /// a row, or it throws.
    /// </summary>
    void loadCharaCSV() {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        List<List<string>> data = CSVReader.ReadCSV(Application.streamingAssetsPath + "/data/chara.csv");
        foreach (List<string> line in data)
        {
            charaWeapon[line[0]] = line[2] != string.Empty ? line[2] : null;
            var list = new List<string>();
            foreach (string name in line.GetRange(3, 7)){
                if (name != string.Empty) {
                    list.Add(name);
                }
            }
            charaAssetsNames[line[0]] = list;
            // Options are appended in row order, which matches the insertion order of the
            // dictionary. A repeated key replaces its dictionary entry but still adds one more
            // option.
            options.Add(new Dropdown.OptionData(line[1]));
        }
        GameObject.Find("charaDropdown").GetComponent<Dropdown>().AddOptions(options);
    }

    /// <summary>
    /// Row layout: 0 is the key, 1 the display name, and 2–5 up to four dependency bundles, so each
    /// row needs at least 6 cells.
    /// </summary>
    void loadWeaponCSV() {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        List<List<string>> data = CSVReader.ReadCSV(Application.streamingAssetsPath + "/data/weapon.csv");
        foreach (List<string> line in data)
        {
            var list = new List<string>();
            foreach (string name in line.GetRange(2, 4)){
                if (name != string.Empty) {
                    list.Add(name);
                }
            }
            weaponAssetsNames[line[0]] = list;
            options.Add(new Dropdown.OptionData(line[1]));
        }
        // Both hand dropdowns get the same list. UIFunction maps index n to key n-1, so the lists
        // line up only if each dropdown already held one option before these are added.
        GameObject.Find("weaponLDropdown").GetComponent<Dropdown>().AddOptions(options);
        GameObject.Find("weaponRDropdown").GetComponent<Dropdown>().AddOptions(options);
    }

    /// <summary>
    /// Row layout: 0 is the key, 1 the display name, 2 the position, and 3–4 up to two dependency
    /// bundles, so each row needs at least 5 cells.
    /// </summary>
    void loadAttachmentCSV() {
        List<Dropdown.OptionData> options = new List<Dropdown.OptionData>();
        List<List<string>> data = CSVReader.ReadCSV(Application.streamingAssetsPath + "/data/attachment.csv");
        foreach (List<string> line in data)
        {
            var list = new List<string>();
            foreach (string name in line.GetRange(3, 2)){
                if (name != string.Empty) {
                    list.Add(name);
                }
            }
            attachmentAssetsNames[line[0]] = list;
            attachmentPosition[line[0]] = line[2];
            options.Add(new Dropdown.OptionData(line[1]));
        }
        GameObject.Find("attachmentDropdown").GetComponent<Dropdown>().AddOptions(options);
    }

    public void removeChara(){
        if (attachment != null) Destroy(attachment);
    }

    /// <summary>
    /// Clears the weapons and the attachment first, then loads the character through loadPrefab,
    /// which destroys the previous chara. It then caches the original controller, the face renderer
    /// and the MotionEffectManager, so the prefab needs an Animator, at least two
    /// SkinnedMeshRenderers and that component.
    /// </summary>
    public void loadChara(String charaName) {
        removeChara();
        removeWeapon();
        removeAttachment();

        List<string> assetsNames = new List<string>();
        // For an unknown key TryGetValue sets assetsNames to null, and loadPrefab cannot iterate
        // null.
        charaAssetsNames.TryGetValue(charaName, out assetsNames);
        loadPrefab(charaName, assetsNames, ref chara);
        // The indexer throws for a key that is not in chara.csv; a null entry means the character
        // has no default weapon.
        if (charaWeapon[charaName] != null) {
            loadWeapon(charaWeapon[charaName]);
        }
        originAnimator = chara.GetComponent<Animator>().runtimeAnimatorController;
        charaFaceRender = chara.GetComponentsInChildren<SkinnedMeshRenderer>()[1];
        charaMotion = chara.GetComponent<MotionEffectManager>();
        charaMotion.isAttached = true;
        charaMotion.attachmentMotionIndex = 0;
        charaMotion.initialize();
    }

    /// <summary>
    /// UIFunction calls this for the 'none' choice of either hand, so that choice clears all three
    /// weapon slots.
    /// </summary>
    public void removeWeapon(){
        if (weapon != null) Destroy(weapon);
        if (weaponL != null) Destroy(weaponL);
        if (weaponR != null) Destroy(weaponR);
    }

    /// <summary>
    /// Puts the default weapon into the weapon slot. loadPrefab creates it with no parent, so it
    /// stays at the pose the prefab was saved with.
    /// </summary>
    public void loadWeapon(String weaponName) {
        removeWeapon();
        List<string> assetsNames = new List<string>();
        weaponAssetsNames.TryGetValue(weaponName, out assetsNames);
        loadPrefab(weaponName, assetsNames, ref weapon);
    }

    /// <summary>
    /// Loads the weapon into weaponL and empties the left mount pos_l_weapon. It then moves the
    /// prefab's l_weapon and r_weapon parts under that mount, keeping their world pose. Each moved
    /// part gets a RemoveAnimationTransfrom, whose LateUpdate then sets its local pose, and the
    /// five L buttons are bound to those parts.
    /// </summary>
    public void loadWeaponL(String weaponName) {
        if (weapon != null) Destroy(weapon);
        List<string> assetsNames = new List<string>();
        weaponAssetsNames.TryGetValue(weaponName, out assetsNames);
        loadPrefab(weaponName, assetsNames, ref weaponL);

        // If the character has no left mount, the weapon stays where it was created and no buttons
        // are rebound.
        Transform handL = Utils.findChildRecursive(chara.transform, "pos_l_weapon");
        if (handL != null) {
            // Goes from the last index down and removes the parts that earlier calls moved here.
            // loadPrefab destroys only the old weaponL root, not the parts that were moved out of
            // it.
            for (int i = handL.childCount - 1; i >= 0; i--)
            {
                Destroy(handL.GetChild(i).gameObject);
            }
            Transform l_weapon = Utils.findChildRecursive(weaponL.transform, "l_weapon");
            Transform r_weapon = Utils.findChildRecursive(weaponL.transform, "r_weapon");
            // Clears the listeners before adding new ones so the buttons act only on the new
            // parts. When both parts exist, every click changes both of them.
            removeWeaponButtonListener("L");
            if (l_weapon != null) {
                addWeaponButtonListener(l_weapon.gameObject.AddComponent<RemoveAnimationTransfrom>(), "L");
                l_weapon.SetParent(handL, true);
            }
            if (r_weapon != null) {
                addWeaponButtonListener(r_weapon.gameObject.AddComponent<RemoveAnimationTransfrom>(), "L");
                r_weapon.SetParent(handL, true);
            }
        }
    }

    /// <summary>
    /// Does the same as loadWeaponL, using the right mount pos_r_weapon and the R buttons.
    /// </summary>
    public void loadWeaponR(String weaponName) {
        if (weapon != null) Destroy(weapon);
        List<string> assetsNames = new List<string>();
        weaponAssetsNames.TryGetValue(weaponName, out assetsNames);
        loadPrefab(weaponName, assetsNames, ref weaponR);

        Transform handR = Utils.findChildRecursive(chara.transform, "pos_r_weapon");
        if (handR != null) {
            for (int i = handR.childCount - 1; i >= 0; i--)
            {
                Destroy(handR.GetChild(i).gameObject);
            }
            Transform l_weapon = Utils.findChildRecursive(weaponR.transform, "l_weapon");
            Transform r_weapon = Utils.findChildRecursive(weaponR.transform, "r_weapon");
            removeWeaponButtonListener("R");
            if (l_weapon != null) {
                addWeaponButtonListener(l_weapon.gameObject.AddComponent<RemoveAnimationTransfrom>(), "R");
                l_weapon.SetParent(handR, true);
            }
            if (r_weapon != null) {
                addWeaponButtonListener(r_weapon.gameObject.AddComponent<RemoveAnimationTransfrom>(), "R");
                r_weapon.SetParent(handR, true);
            }
        }
    }

    public void removeAttachment(){
        if (attachment != null) Destroy(attachment);
    }

    /// <summary>
    /// If the position column equals the literal below, the attachment replaces weaponR and goes
    /// onto pos_r_weapon, keeping its local pose. Any other value replaces the attachment and puts
    /// it under spine_a.
    /// </summary>
    public void loadAttachment(String attachmentName) {
        List<string> assetsNames = new List<string>();
        attachmentAssetsNames.TryGetValue(attachmentName, out assetsNames);
        // The indexer throws for an attachment key that is not in the table.
        if (attachmentPosition[attachmentName] == "右手") {
            loadPrefab(attachmentName, assetsNames, ref weaponR);
            Transform handR = Utils.findChildRecursive(chara.transform, "pos_r_weapon");
            if (handR != null) {
                // Empties the right mount, which also removes hand weapon parts that loadWeaponR
                // moved there.
                for (int i = handR.childCount - 1; i >= 0; i--)
                {
                    Destroy(handR.GetChild(i).gameObject);
                }
                weaponR.transform.SetParent(handR, false);
            }
        }else{
            removeAttachment();
            loadPrefab(attachmentName, assetsNames, ref attachment);
            Transform spine = Utils.findChildRecursive(chara.transform, "spine_a");
            if (spine != null) {
                attachment.transform.SetParent(spine, false);
            }
            // Sets the world rotation equal to the current local rotation, so the spine's rotation
            // at this moment has no effect on the result. With no spine it changes nothing.
            attachment.transform.rotation = attachment.transform.localRotation;
            // This one key gets a fixed local offset of 0.1 on Y and Euler angles of -7° on Y and
            // -30° on Z relative to the spine.
            if (attachmentName == "at_020102") {
                attachment.transform.localPosition = new Vector3(0f, 0.1f, 0f);
                attachment.transform.localRotation = Quaternion.Euler(0f, -7f, -30f);
            }
        }
    }

    /// <summary>
    /// Index 0 restores the controller that loadChara saved. Indexes 1–12 load the bundle of the
    /// same name from basePath and apply the AnimatorOverrideController stored under that name. Any
    /// index above 12 is outside the array and throws.
    /// </summary>
    public void loadAnimator(int i){
        if (i == 0) {
            chara.GetComponent<Animator>().runtimeAnimatorController = originAnimator;
        }else{
            string[] animators = {
                string.Empty,
                "ch_000000_01_002",
                "ch_000000_01_003",
                "ch_000000_02_002",
                "ch_000000_02_003",
                "ch_000000_03_002",
                "ch_000000_03_003",
                "ch_000000_04_002",
                "ch_000000_04_003",
                "ch_000000_05_002",
                "ch_000000_05_003",
                "ch_000000_06_002",
                "ch_000000_06_003",
            };
            string name = animators[i];
            AssetBundle bundle = AssetBundle.LoadFromFile(basePath + name);
            var aoc = bundle.LoadAsset<AnimatorOverrideController>(name);
            chara.GetComponent<Animator>().runtimeAnimatorController = aoc;
            // Unload(false) releases the bundle but keeps the loaded controller valid. It also
            // lets the same bundle be loaded again on a later call, because loading a bundle that
            // is already loaded fails.
            bundle.Unload(false);
        }
    }

    /// <summary>
    /// Setting the dropdown value raises its change event only when the value differs. If that
    /// event calls back into this method, the second set finds the same value and raises no further
    /// event.
    /// </summary>
    public void setFace(int i){
        GameObject.Find("faceDropdown").GetComponent<Dropdown>().value = i;
        faceOverride = i;
    }

    /// <summary>
    /// The button names are built as 'weapon' + L or R + one of x, y, z, p, m.
    /// </summary>
    void removeWeaponButtonListener(string LR)
    {
        Button hand_l_r_x = GameObject.Find("weapon" + LR + "x").GetComponent<Button>();
        Button hand_l_r_y = GameObject.Find("weapon" + LR + "y").GetComponent<Button>();
        Button hand_l_r_z = GameObject.Find("weapon" + LR + "z").GetComponent<Button>();
        Button hand_l_r_zp = GameObject.Find("weapon" + LR + "p").GetComponent<Button>();
        Button hand_l_r_zm = GameObject.Find("weapon" + LR + "m").GetComponent<Button>();

        hand_l_r_x.onClick.RemoveAllListeners();
        hand_l_r_y.onClick.RemoveAllListeners();
        hand_l_r_z.onClick.RemoveAllListeners();
        hand_l_r_zp.onClick.RemoveAllListeners();
        hand_l_r_zm.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Binds the five hand buttons to the part's 90° turns and its ±0.05 Z steps. AddListener
    /// stacks on top of any listeners still present, so removeWeaponButtonListener has to run
    /// first.
    /// </summary>
    void addWeaponButtonListener(RemoveAnimationTransfrom rat, string LR)
    {
        Button hand_l_r_x = GameObject.Find("weapon" + LR + "x").GetComponent<Button>();
        Button hand_l_r_y = GameObject.Find("weapon" + LR + "y").GetComponent<Button>();
        Button hand_l_r_z = GameObject.Find("weapon" + LR + "z").GetComponent<Button>();
        Button hand_l_r_zp = GameObject.Find("weapon" + LR + "p").GetComponent<Button>();
        Button hand_l_r_zm = GameObject.Find("weapon" + LR + "m").GetComponent<Button>();

        hand_l_r_x.onClick.AddListener(rat.xReverse);
        hand_l_r_y.onClick.AddListener(rat.yReverse);
        hand_l_r_z.onClick.AddListener(rat.zReverse);
        hand_l_r_zp.onClick.AddListener(rat.zPlus);
        hand_l_r_zm.onClick.AddListener(rat.zMinus);
    }

    /// <summary>
    /// Destroys the object already in the slot. It then loads every dependency bundle that exists
    /// under basePath, and after them the bundle named prefabName, so references resolve when the
    /// same-named asset is instantiated into model. Files that are missing are skipped without an
    /// error. At the end every bundle loaded here is unloaded with false, which keeps the assets
    /// the new instance uses.
    /// </summary>
    void loadPrefab(string prefabName, List<string> assetNames, ref GameObject model) {
        // delete original
        if (model != null) Destroy(model);

        var bundles = new List<AssetBundle>();
        foreach (var name in assetNames) {
            string path = basePath + name;
            if (System.IO.File.Exists(path)) {
                AssetBundle bundle = AssetBundle.LoadFromFile(path);
                bundles.Add(bundle);
            }
        }
        string fullPath = basePath + prefabName;
        if (System.IO.File.Exists(fullPath)) {
            AssetBundle bundle = AssetBundle.LoadFromFile(fullPath);
            bundles.Add(bundle);
            // instantiate
            model = (GameObject)Instantiate(bundle.LoadAsset(prefabName));
        }

        // change culling mode to shown even not on screen
        Animator animator = model.GetComponent<Animator>();
        // AlwaysAnimate keeps the Animator updating even when the model is off screen.
        if(animator) {
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        
        foreach (AssetBundle bundle in bundles) {
            bundle.Unload(false);
        }

	}
    
    /// <summary>
    /// Sets the Animator's State integer. Any state other than 1 removes all weapons. States 2 and
    /// 3 turn the character 180° about Y, and every other state resets it to face forward.
    /// </summary>
    public void setState(int i) {
        if (i != 1) removeWeapon();
        if (i == 2 || i == 3) {
            chara.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }else{
            chara.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }
		if (chara.GetComponent<Animator>() != null) {
			chara.GetComponent<Animator>().SetInteger(Animator.StringToHash("State"), i);
		}
    }

    /// <summary>
    /// Forces state 6, which drops the weapons, and then fires one of five room triggers; i has to
    /// be 0–4.
    /// </summary>
    public void setRoom(int i)
    {
        setState(6);
        string[] animstateNames = {
            "RoomAwake",
            "RoomPresent",
            "RoomFavorite",
            "RoomJoy",
            "RoomFaint",
        };
        setTrigger(animstateNames[i]);
    }

    /// <summary>
    /// Each action wrapper from here through setAttack forces state 1 first, the only state that
    /// keeps the weapons.
    /// </summary>
    public void setTurn(float value) {
        setState(1);
        setFloat("Turn", value);
    }

    public void setDamageScale(float value) {
        setState(1);
        setFloat("Damage_Scale", value);
    }
    
    public void setDamage() {
        setState(1);
        setTrigger("Damage");
    }
    
    public void setHolding(bool value) {
        setState(1);
        setBool("Holding", value);
    }

    /// <summary>
    /// Indexes 1–3 also set face override 1, which stays in effect until setFace is called again.
    /// </summary>
    public void setAttack(int i) {
        setState(1);

        // face
        if (i == 1 || i == 2 || i == 3) {
            setFace(1);
        }

        string[] attacks = {
        "Attack_A",
        "Attack_A_002",
        "Attack_A_003",
        "Attack_A_004",
        "Attack_B",};
        setTrigger(attacks[i]);
    }

    /// <summary>
    /// Applies one playback rate to every Animator that is present and shows it in the speed field
    /// with two decimals; for example, 0.5 shows as 0.50.
    /// </summary>
    public void setSpeed(float value) {
        speed = value;
        if (chara.GetComponent<Animator>() != null) chara.GetComponent<Animator>().speed = value;
        if (weapon && weapon.GetComponent<Animator>() != null) weapon.GetComponent<Animator>().speed = value;
        if (weaponL && weaponL.GetComponent<Animator>() != null) weaponL.GetComponent<Animator>().speed = value;
        if (weaponR && weaponR.GetComponent<Animator>() != null) weaponR.GetComponent<Animator>().speed = value;
        GameObject.Find("speedinput").GetComponent<InputField>().text = string.Format("{0:0.00}", value);
    }

    /// <summary>
    /// Sends the trigger to chara and to each weapon slot that has an Animator. The Unity bool
    /// check on weapon objects also skips objects that have been destroyed.
    /// </summary>
    void setTrigger(string triggerName){
        if (chara.GetComponent<Animator>() != null) {
            chara.GetComponent<Animator>().SetTrigger(Animator.StringToHash(triggerName));
        }
        if (weapon && weapon.GetComponent<Animator>() != null) {
            weapon.GetComponent<Animator>().SetTrigger(Animator.StringToHash(triggerName));
        }
        if (weaponL && weaponL.GetComponent<Animator>() != null) {
            weaponL.GetComponent<Animator>().SetTrigger(Animator.StringToHash(triggerName));
        }
        if (weaponR && weaponR.GetComponent<Animator>() != null) {
            weaponR.GetComponent<Animator>().SetTrigger(Animator.StringToHash(triggerName));
        }
    }

    /// <summary>
    /// Sends a float parameter to the same targets, in the same way as setTrigger.
    /// </summary>
    void setFloat(string parameterName, float value){
        if (chara.GetComponent<Animator>() != null) {
            chara.GetComponent<Animator>().SetFloat(Animator.StringToHash(parameterName), value);
        }
        if (weapon && weapon.GetComponent<Animator>() != null) {
            weapon.GetComponent<Animator>().SetFloat(Animator.StringToHash(parameterName), value);
        }
        if (weaponL && weaponL.GetComponent<Animator>() != null) {
            weaponL.GetComponent<Animator>().SetFloat(Animator.StringToHash(parameterName), value);
        }
        if (weaponR && weaponR.GetComponent<Animator>() != null) {
            weaponR.GetComponent<Animator>().SetFloat(Animator.StringToHash(parameterName), value);
        }
    }

    /// <summary>
    /// Sends a bool parameter to the same targets, in the same way as setTrigger.
    /// </summary>
    void setBool(string parameterName, bool value){
        if (chara.GetComponent<Animator>() != null) {
            chara.GetComponent<Animator>().SetBool(Animator.StringToHash(parameterName), value);
        }
        if (weapon && weapon.GetComponent<Animator>() != null) {
            weapon.GetComponent<Animator>().SetBool(Animator.StringToHash(parameterName), value);
        }
        if (weaponL && weaponL.GetComponent<Animator>() != null) {
            weaponL.GetComponent<Animator>().SetBool(Animator.StringToHash(parameterName), value);
        }
        if (weaponR && weaponR.GetComponent<Animator>() != null) {
            weaponR.GetComponent<Animator>().SetBool(Animator.StringToHash(parameterName), value);
        }
    }

    // custom controls

    void Update(){
        // The keys form a single else-if chain, so only the first matching key pressed in a frame
        // is handled.
        if(Input.GetKeyDown(KeyCode.Alpha1)) {
            setState(1);
        }else if(Input.GetKeyDown(KeyCode.Alpha2)) {
            setState(2);
        }else if(Input.GetKeyDown(KeyCode.Alpha3)) {
            setState(3);
        }else if(Input.GetKeyDown(KeyCode.Alpha4)) {
            setState(4);
        }else if(Input.GetKeyDown(KeyCode.Alpha5)) {
            setState(5);
        }else if(Input.GetKeyDown(KeyCode.Alpha6)) {
            setState(6);
        }else if(Input.GetKeyDown(KeyCode.V)) {
            setRoom(0);
        }else if(Input.GetKeyDown(KeyCode.B)) {
            setRoom(2);
        }else if(Input.GetKeyDown(KeyCode.N)) {
            setRoom(3);
        }else if(Input.GetKeyDown(KeyCode.M)) {
            setRoom(4);
        }else if(Input.GetKeyDown(KeyCode.A)) {
            setAttack(0);
        }else if(Input.GetKeyDown(KeyCode.S)) {
            setAttack(1);
        }else if(Input.GetKeyDown(KeyCode.D)) {
            setAttack(2);
        }else if(Input.GetKeyDown(KeyCode.F)) {
            setAttack(3);
        }else if(Input.GetKeyDown(KeyCode.G)) {
            setAttack(4);
        }else if(Input.GetKeyDown(KeyCode.X)) {
            setDamage();
        }else if(Input.GetKeyDown(KeyCode.Space)) {
            // Invokes the stop button's onClick so that the UI's own handler runs.
            Button button = GameObject.Find("stopbutton").GetComponent<Button>();
            button.onClick.Invoke();
        }else if(Input.GetKeyDown(KeyCode.Z)) {
            Toggle tog = GameObject.Find("holdingtoggle").GetComponent<Toggle>();
            // Setting isOn raises the toggle's change event, and that event applies the holding
            // value.
            tog.isOn = !tog.isOn;
        }
    }

    /// <summary>
    /// Runs after the Animator each frame, so it reapplies the offset after animation. Override 1
    /// gives offset (0, 0), 2 gives (0.5, 0), 3 gives (0, 0.5), and any other nonzero value gives
    /// (0.5, 0.5); tiling stays at 1.
    /// </summary>
    void LateUpdate(){
        if (faceOverride != 0) {
            // 表情修复
            float fx = (faceOverride == 1 || faceOverride == 3) ? 0f : 0.5f;
            float fy = (faceOverride == 1 || faceOverride == 2) ? 0f : 0.5f;
            MaterialPropertyBlock block = new MaterialPropertyBlock();
            // Reads the existing block first so that other per-renderer properties are kept when
            // the block is written back.
            charaFaceRender.GetPropertyBlock(block);
            block.SetVector("_DecalTex_ST", new Vector4(1, 1, fx, fy));
            charaFaceRender.SetPropertyBlock(block);
        }
    }
}
