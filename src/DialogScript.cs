/*
 * Shows dialogue as a typewriter. The show_text overloads pair alternating speaker and text
 * strings into DialogType entries, and set_next_text wraps each line to 16 characters and shows
 * the speaker's portrait. Update reveals the line over time, and a key press completes the line or
 * advances to the next. All state is static and reached through current, so Start must run before
 * any show_text. is_active reports whether text is non-null and is read by other scripts to freeze
 * input.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class DialogType
{
    public string character;
    public string text;
}

[System.Serializable]
public class DialogCharacterType
{
    public string character;
    public GameObject obj;
    public float talk_pitch = 1f;
}

public class DialogScript : MonoBehaviour
{
    public TextMesh text_mesh;
    public AudioClip enter_sound;
    public AudioClip talk_sound;
    public AudioClip next_sound;
    public AudioClip end_sound;
    public DialogCharacterType[] characters;

    public static DialogScript current;
    private static DialogCharacterType current_character;
    private static int index;
    private static string text;
    private static float show_time;
    private static DialogType[] dialog_list;
    private static int list_index;
    private static Animator animator;

    static bool is_first = true;

    /// <summary>
    /// Hides the box on every load. is_first is static, so the intro plays only on the first load
    /// that has no start point.
    /// </summary>
    void Start()
    {
        animator = GetComponent<Animator>();
        current = this;
        text_mesh.text = string.Empty;
        text = null;
        gameObject.SetActive(false);

        if (!is_first)
        {
            return;
        }

        if (GameSceneScript.has_start_point())
        {
            return;
        }
        is_first = false;

        show_text("Tim", "Hi. My name is Tim.",
                          "Tim", "I am on my final journey into the cosmos.",
                          "TimSweat", "However, my spaceship is acting up.",
                          "Tim", "I should go investigate.");
    }

    private static IEnumerator delay_text(float delay, string[] strings)
    {
        yield return new WaitForSeconds(delay);
        show_text(strings);
    }
    /// <summary>
    /// Runs on the scene controller because this object stays inactive until a dialogue shows.
    /// </summary>
    public static void show_text(float delay, params string[] strings)
    {
        // Runs on the scene controller: the dialog object is inactive until a dialogue shows.
        GameSceneScript.script.StartCoroutine(delay_text(delay, strings));
    }

    public static void show_text(params string[] strings)
    {
        // Example: eight strings give four entries; an odd final string is dropped.
        int len = strings.Length / 2;
        var list = new DialogType[len];
        for (int j = 0; j < len; j++)
        {
            list[j] = new DialogType();
            list[j].character = strings[j * 2];
            list[j].text = strings[j * 2 + 1];
        }
        show_text(list);
    }

    /// <summary>
    /// Reads entry 0, so the list must not be empty.
    /// </summary>
    public static void show_text(DialogType[] list)
    {
        dialog_list = list;
        list_index = 0;
        set_next_text(dialog_list[list_index]);
        current.gameObject.SetActive(true);
        animator.Play("Appear");
        AudioSource.PlayClipAtPoint(current.enter_sound, Vector3.zero);
    }

    /// <summary>
    /// Each line is built with a leading space, and Substring(1) removes the one left on the first
    /// line. Example: "Hi. My name is Tim." with width 16 becomes "Hi. My name is" and "Tim.". A
    /// word longer than the width sits alone on its own line.
    /// </summary>
    private static string wrap_text(string input, int len)
    {
        string[] words = input.Split(new char[] { ' ' });
        string output = string.Empty;
        string current = string.Empty;

        foreach (string item in words)
        {
            string line = current + ' ' + item;
            if (line.Length > len)
            {
                output = output + current + '\n';
                current = item;
            }
            else
            {
                current = line;
            }
        }

        output += current;
        return output.Substring(1, output.Length - 1);
    }

    public static void set_next_text(DialogType v)
    {
        index = 0;
        text = wrap_text(v.text, 16);
        foreach (DialogCharacterType item in current.characters)
        {
            bool active = item.character == v.character;
            item.obj.SetActive(active);
            if (active)
            {
                current_character = item;
            }
        }

        // The first entry waits 1 s before its first character; later entries start at once.
        if (list_index == 0)
        {
            show_time = 1f;
        }
        else
        {
            show_time = 0f;
        }
    }

    public static bool is_active()
    {
        return text != null;
    }

    private static void play_talk_sound()
    {
        current.audio.clip = current.talk_sound;
        current.audio.pitch = current_character.talk_pitch;
        current.audio.Play();
    }

    /// <summary>
    /// Adds the delay that follows the character about to be revealed: 0.6 s after a full stop, 0.3
    /// s after a comma, none after a space, and 0.08 s otherwise. Example: "Hi." reveals over 0.08,
    /// 0.08 and then 0.6 s.
    /// </summary>
    public static void update_next()
    {
        char input = text[index];
        switch (input)
        {
            case '.':
                show_time += 0.6f;
                play_talk_sound();
                break;
            case ',':
                show_time += 0.3f;
                break;
            case ' ':
                break;
            default:
                show_time += 0.08f;
                play_talk_sound();
                break;
        }
    }

    void Update()
    {
        if (text == null)
        {
            return;
        }

        // Key presses are ignored while the box is appearing or disappearing.
        if (animator.IsInTransition(0))
        {
            return;
        }

        if (Input.anyKeyDown)
        {
            // Clears the input so the same press does not also reach the player.
            Input.ResetInputAxes();
            if (index >= text.Length)
            {
                list_index++;
                if (list_index >= dialog_list.Length)
                {
                    text_mesh.text = string.Empty;
                    text = null;
                    animator.Play("Disappear");
                    AudioSource.PlayClipAtPoint(current.end_sound, Vector3.zero);
                    return;
                }
                set_next_text(dialog_list[list_index]);
            }
            else
            {
                index = text.Length;
                text_mesh.text = text;
            }
            AudioSource.PlayClipAtPoint(current.next_sound, Vector3.zero);
        }

        if (index >= text.Length)
        {
            return;
        }

        show_time -= Time.deltaTime;

        // Several characters can appear in one frame when the frame outlasts the accumulated
        // delay.
        while (show_time <= 0f)
        {
            update_next();
            index++;
            if (index >= text.Length)
            {
                break;
            }
        }

        text_mesh.text = text.Substring(0, index);
    }
}
