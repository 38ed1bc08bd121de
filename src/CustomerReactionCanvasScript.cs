/*
 * Shows a customer's anger icon or paid amount on a canvas that faces the camera. Each frame,
 * Update points the canvas's forward axis directly away from the main camera so the UI reads
 * correctly. SetBayar formats the amount with short suffixes.
 */
using TMPro;
using UnityEngine;


using System;
public class CustomerReactionCanvasScript : MonoBehaviour
{
    Transform mainCam;
    public GameObject angryReaction;
    public GameObject bayarReaction;
    public TextMeshProUGUI bayarText;

    public float activeDuration;

    private void Start()
    {
        mainCam = Camera.main.transform;
    }
    private void Update()
    {
        transform.LookAt(2 * transform.position - mainCam.position);
    }

    public void SetBayar(float jumlah)
    {
        bayarReaction.SetActive(true);
        bayarText.text = "Lp" + ConvertNumber(jumlah);
    }

    public void SetAngry(bool isAngry)
    {
        angryReaction.SetActive(isAngry);
    }

    string ConvertNumber(float num)
    {
        string hasil = "";

        // Example: 2,345,678 becomes 2.35 followed by M or Jt, chosen by the saved language; 1500
        // becomes 1.5K; values under 1000 are printed unchanged.
        if (num >= 1000000)
        {
            hasil = Math.Round(num / 1000000, 2).ToString() + (SaveLoadDataManager.Instance.PlayerSaveData.LanguageUsed == Language.English ? "M" : "Jt");
        }
        else if (num >= 1000)
        {
            hasil = Math.Round(num / 1000, 2).ToString() + "K";
        }
        else
        {
            hasil = num.ToString();
        }

        return hasil;
    }
}
