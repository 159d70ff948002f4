/*
 * Holds byte keys for encryption data, encryption modes with explicit values 0 and 10, and three
 * camera modes.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class EncryptionDataParameters
{
	public const byte Mode = 0;

	public const byte Secret1 = 1;

	public const byte Secret2 = 2;
}

public enum EncryptionMode
{
	PayloadEncryption = 0,
	DatagramEncryption = 10
}

public enum CameraMode
{
	FPS = 0,
	VehicleChase = 1,
	HelicopterChase = 2
}
