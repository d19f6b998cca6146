/*
 * Moves a ScrollRect's content to a target local position over several frames. The
 * ScrollToPosition methods record start and end and raise a flag, then Update interpolates between
 * them until progress reaches 1 or StopScrolling clears the flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollViewHelpers : MonoBehaviour
{
  [SerializeField] private ScrollRect m_scrollView;

  private Vector2 m_scrollToStartPos;
  private Vector2 m_scrollToEndPos;

  private float m_scrollToLerpTime;
  private bool m_scrollingToPos;
  [SerializeField] private float m_scrollToSpeedFactor = 8f; //this should produce a smooth stop if moving really fast


  protected void Update()
  {
    if (m_scrollingToPos)
    {

      // Progress grows with frame time, so with the default factor of 8 a move takes 1/8 = 0.125
      // seconds whatever the distance.
      m_scrollToLerpTime += Time.deltaTime * m_scrollToSpeedFactor;
      if (m_scrollToLerpTime >= 1)
      {
        // Clamping makes the last frame place the content exactly on the target.
        m_scrollToLerpTime = 1;
        m_scrollingToPos = false; //will remain false unless ScrollToPos is called again
      }

      Vector2 nextPos = Vector2.Lerp(m_scrollToStartPos,  m_scrollToEndPos, m_scrollToLerpTime);
      m_scrollView.content.localPosition = nextPos;

    }
  }


  private void ScrollToPositionBegin()
  {
    m_scrollToStartPos = m_scrollView.content.localPosition;
    m_scrollingToPos = true;
    m_scrollToLerpTime = 0;
    m_scrollView.velocity = Vector2.zero; //kill any velocity - especially useful if we are heavily scrolling to this pos already
  }

  public void ScrollToPosition(Vector2 toPos)
  {
    ScrollToPositionBegin();

    m_scrollToEndPos = toPos;
  }

  public void ScrollToPositionX(float toXPos)
  {
    ScrollToPositionBegin();

    // Only x changes; y keeps the content's current value.
    m_scrollToEndPos = new Vector2(toXPos, m_scrollView.content.localPosition.y);
  }

  public void ScrollToPositionY(float toYPos)
  {
    ScrollToPositionBegin();

    m_scrollToEndPos = new Vector2(m_scrollView.content.localPosition.x, toYPos);
  }

  private Vector2 GetContentOffset()
  {
    
    return m_scrollView.content.localPosition;
  }

  public bool GetScrollingToPos()
  {
    return m_scrollingToPos;
  }


  public void StopScrolling()
  {
    // The content stays wherever the last Update left it.
    m_scrollingToPos = false;
  }
}
