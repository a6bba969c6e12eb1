/*
 * Watches one fixed pair of plugs and turns their events into two edge-triggered states.
 * connectedAndReleased is re-evaluated on either plug's release events, and connected on either
 * plug's OnPlug or OnUnplug. Both plugs are dereferenced when listeners are added in Start and
 * removed in OnDestroy. Gizmos draw the pair as a line, with a fainter link from its midpoint to
 * this object.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlugConnectionEvent : MonoBehaviour
{
    public Plug plug1;
    public Plug plug2;

    public bool connectedAndReleased { get; private set; }
    public bool connected { get; private set; }

    public UnityEvent onReleaseConnected;
    public UnityEvent onReleaseDisconnected;

    public UnityEvent onConnect;
    public UnityEvent onDisconnect;

    void OnDrawGizmos()
    {
        Draw(Color.gray);
    }

    void OnDrawGizmosSelected()
    {
        Draw(Color.blue);
    }

    void Draw(Color col)
    {
        if (!plug1 || !plug2)
            return;

        Gizmos.color = new Color(col.r, col.g, col.b, 0.5f);
        Gizmos.DrawLine(Vector3.Lerp(plug1.transform.position, plug2.transform.position, 0.5f), this.transform.position);
        Gizmos.color = col;
        Gizmos.DrawLine(plug1.transform.position, plug2.transform.position);
    }

    // Use this for initialization
    void Start()
    {
        plug1.OnReleasePlugged.AddListener(OnReleasedChanged);
        plug1.OnReleaseUnplugged.AddListener(OnReleasedChanged);

        plug2.OnReleasePlugged.AddListener(OnReleasedChanged);
        plug2.OnReleaseUnplugged.AddListener(OnReleasedChanged);

        plug1.OnPlug.AddListener(OnChanged);
        plug1.OnUnplug.AddListener(OnChanged);
        plug2.OnPlug.AddListener(OnChanged);
        plug2.OnUnplug.AddListener(OnChanged);
    }

    void OnDestroy()
    {
        plug1.OnReleasePlugged.RemoveListener(OnReleasedChanged);
        plug1.OnReleaseUnplugged.RemoveListener(OnReleasedChanged);

        plug2.OnReleasePlugged.RemoveListener(OnReleasedChanged);
        plug2.OnReleaseUnplugged.RemoveListener(OnReleasedChanged);

        plug1.OnPlug.RemoveListener(OnChanged);
        plug1.OnUnplug.RemoveListener(OnChanged);
        plug2.OnPlug.RemoveListener(OnChanged);
        plug2.OnUnplug.RemoveListener(OnChanged);
    }

    void OnReleasedChanged()
    {
        // The local copy holds the previous value so only a change fires an event: false to true
        // raises onReleaseConnected once, and true to false raises onReleaseDisconnected once.
        bool connectedAndReleased = this.connectedAndReleased;

        // Checking one side is enough because Plug sets partners on both sides together.
        this.connectedAndReleased = (plug1.plugged == plug2);

        if (this.connectedAndReleased && !connectedAndReleased)
        {
            onReleaseConnected.Invoke();
        }

        if (!this.connectedAndReleased && connectedAndReleased)
        {
            onReleaseDisconnected.Invoke();
        }
    }

    void OnChanged()
    {
        bool connected = this.connected;
        
        // plug1 counts as connected to plug2 even before joining, as long as plug2 is its nearest
        // candidate and the sockets are within 0.1.
        this.connected = (plug1.closestPluggable == plug2 && plug1.isPluggedOrFixed);
        
        if (this.connected && !connected)
        {
            onConnect.Invoke();
        }
        
        if (!this.connected && connected)
        {
            onDisconnect.Invoke();
        }
    }
}
