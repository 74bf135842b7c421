using UnityEngine;

public class Bobber : MonoBehaviour
{

    private Animator _animator;

    // Start is called before the first frame update
    void Start()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    public void Jump() {
        // Layer -1 with time 0 restarts the jump from its first frame, even when it is already
        // playing.
        _animator.Play("bobber_jump", -1, 0f);
    }
}
