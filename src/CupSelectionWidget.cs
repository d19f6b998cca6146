/*
 * Builds a row of cup cells from LevelManager's cup list: one cell for every cup when showAllCups
 * is set, otherwise only for cups in the player's inventory, with the cup matching the equipped
 * item of the cup category marked. Initialise stores the mode and delegate and builds the row.
 * OnEnable rebuilds it only after Initialise has run. A purchase reported through CupPurchased
 * rebuilds the row and then tells the delegate the selection changed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Row of CupCell cells, one per cup the player owns (or per cup), the equipped cup shown equipped.
/// The cells are made again each time the row comes back on screen (after the CustomiseScreen).
/// </summary>
public class CupSelectionWidget : SpillzBaseBehaviour, CupCell.IDelegate
{
    public interface IDelegate
    {
        void CupSelectionChanged();
    }

    private const string CUP_CATEGORY = "cup";

    [SerializeField] private CupCell m_cellPrefab;
    [SerializeField] private Transform m_cellRoot;

    private readonly List<CupCell> m_cells = new List<CupCell>();
    private IDelegate m_delegate;
    private bool m_isAR;
    private bool m_showAllCups;

    public void Initialise(bool isAR, bool showAllCups, IDelegate del)
    {
        m_isAR = isAR;
        m_showAllCups = showAllCups;
        m_delegate = del;
        ShowCells();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // The delegate doubles as a sign that Initialise has run; without this check an enable
        // before Initialise would build cells with the AR and show-all modes still false.
        if (m_delegate != null)
        {
            ShowCells();
        }
    }

    public int GetActiveCupIndex()
    {
        return LevelManager.Instance.GetCurrentCupIndex();
    }

    public void CupPurchased()
    {
        ShowCells();
        if (m_delegate != null)
        {
            m_delegate.CupSelectionChanged();
        }
    }

    private void ShowCells()
    {
        // Old cells are destroyed first, so a rebuild replaces the row instead of adding
        // duplicates.
        foreach (CupCell cell in m_cells)
        {
            Destroy(cell.gameObject);
        }
        m_cells.Clear();

        Cup[] cups = LevelManager.Instance.GetCups();
        InventoryItemAccessor equipped = InventoryItemThemeManager.Instance.GetCurrentlyEquippeditemFromCatagory(CUP_CATEGORY);
        for (int i = 0; i < cups.Length; ++i)
        {
            if (m_showAllCups || InventoryItemManager.Instance.HasItem(cups[i].Identifier))
            {
                CupCell cell = Instantiate(m_cellPrefab, m_cellRoot);
                // Passes the cup's index in LevelManager's list, not its place in the row, because
                // skipped cups leave gaps; a null equipped item marks no cell.
                cell.Configure(this, cups[i], i, equipped != null && cups[i].Identifier == equipped.clientID, m_isAR);
                m_cells.Add(cell);
            }
        }
    }
}
