/*
 * Gets the device location once and copies latitude and longitude into the NearUsers component on
 * the same object. If the user has location turned off, random values from 0 to 99 are used
 * instead. Otherwise it starts the location service, waits up to 20 seconds while it initializes,
 * reads the last fix and stops the service.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LocationGetter : MonoBehaviour {

    public float latitude;
    public float longitude;

    private bool started;

    private IEnumerator Start() {
        if (!started) {
            started = true;
            if (!Input.location.isEnabledByUser) {
                latitude = Random.Range(0f, 99f);
                longitude = Random.Range(0f, 99f);
                GetComponent<NearUsers>().latitude = latitude;
                GetComponent<NearUsers>().longitude = longitude;
                yield break;
            }
            Input.location.Start();
            int maxWait = 20;
            // Polls once a second; 20 tries give a limit of about 20 seconds before the timeout
            // branch below.
            while (Input.location.status == LocationServiceStatus.Initializing && maxWait > 0) {
                yield return new WaitForSeconds(1);
                maxWait--;
            }
            // On timeout or failure this stops the service and passes nothing to NearUsers.
            if (maxWait < 1) {
                print("Timed out");
                Input.location.Stop();
                yield break;
            }
            if (Input.location.status == LocationServiceStatus.Failed) {
                print("Unable to determine device location");
                Input.location.Stop();
                yield break;
            }
            // Reached only after the status has left Initializing and is not Failed.
            latitude = Input.location.lastData.latitude;
            longitude = Input.location.lastData.longitude;
            GetComponent<NearUsers>().latitude = latitude;
            GetComponent<NearUsers>().longitude = longitude;
            Debug.Log("Location: " + Input.location.lastData.latitude + " " + Input.location.lastData.longitude + " " + Input.location.lastData.altitude + " " + Input.location.lastData.horizontalAccuracy + " " + Input.location.lastData.timestamp);
            Input.location.Stop();
        }
    }

}
