/*
 * Receives UI events and forwards them to the Main component on the object named "Main Camera",
 * which Start finds. The character dropdown maps its index straight to a key by position in Keys.
 * The weapon and attachment dropdowns reserve index 0 for removal, so index n picks key n-1.
 * actionStop switches between pausing and the speed it remembered.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIFunction : MonoBehaviour
{
    private Main main;
    private float speed;

    void Start(){
        main = GameObject.Find("Main Camera").GetComponent<Main>();
    }

    /// <summary>
    /// There is no 'none' entry here, so index 0 is the first character key.
    /// </summary>
    public void chooseCharaModel(int i) {
        var keys = main.charaAssetsNames.Keys.ToList();
        var key = keys[i];
        main.loadChara(key);
    }

    public void chooseWeaponLModel(int i) {
        // Index 0 clears all three weapon slots through removeWeapon.
        if (i == 0) {
            main.removeWeapon();
        }else{
            var keys = main.weaponAssetsNames.Keys.ToList();
            var key = keys[i-1];
            main.loadWeaponL(key);
        }
    }

    public void chooseWeaponRModel(int i) {
        if (i == 0) {
            main.removeWeapon();
        }else{
            var keys = main.weaponAssetsNames.Keys.ToList();
            var key = keys[i-1];
            main.loadWeaponR(key);
        }
    }

    public void chooseAttachmentModel(int i) {
        if (i == 0) {
            main.removeAttachment();
        }else{
            var keys = main.attachmentAssetsNames.Keys.ToList();
            var key = keys[i-1];
            main.loadAttachment(key);
        }
    }

    public void chooseAnimator(int i) {
        main.loadAnimator(i);
    }

    public void chooseFace(int i) {
        main.setFace(i);
    }

    public void actionRoom(int i)
    {
        main.setRoom(i);
    }

    public void actionState(int i) {
        main.setState(i);
    }

    public void actionTurn(float value)
    {
        // The slider value is negated before it reaches the Animator's Turn parameter.
        main.setTurn(-value);
    }

    public void actionDamageScale(float value)
    {
        main.setDamageScale(value);
    }

    public void actionDamage()
    {
        main.setDamage();
    }

    public void actionHolding(bool value)
    {
        main.setHolding(value);
    }

    public void actionAttack(int i) {
        main.setAttack(i);
    }

    public void actionSpeed(float value) {
        main.setSpeed(value);
    }

    public void actionSpeedInput(string text) {
        float value;
        // Text that cannot be parsed falls back to speed 1.
        if (!float.TryParse(text, out value)) value = 1;
        main.setSpeed(value);
    }

    public void actionStop() {
        // At 0.01 or more, the speed is remembered and set to 0; below that, the remembered speed
        // is restored. For example, 1.5 goes to 0 and then back to 1.5. The remembered field
        // starts at 0.
        if (main.speed >= 0.01f) {
            speed = main.speed;
            main.setSpeed(0);
        }else{
            main.setSpeed(speed);
        }
    }
}
