/*
 * Generates a random captcha code, renders it into a 275 by 50 bitmap saved as captcha.bmp in the
 * app's local Staging folder, and can speak a code aloud. GenerateCode picks characters with a
 * cryptographic random source, then calls GenerateCaptcha and returns the payload only if the
 * image was saved; any exception or failed save yields null. SpeakCaptchaAsync has StreamReader
 * synthesize the code as audio and plays it through SoundPlayer.
 */
using IXROREL.CommonLibrary.Logging;
using IXROREL.CommonLibrary.Model.Bridge;
using IXROREL.CommonLibrary.Model.Support;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Media;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace MIVOVEX.ML.BackgroundSysTray.Support
{
	public class Captcha
	{
		/// <summary>
		/// Returns an empty payload for a negative size, null on failure, and otherwise a payload
		/// whose Code matches the saved image.
		/// </summary>
		public static async Task<CaptchaPayload> GenerateCode(int size, CaptchaPayload alphabetPayload)
		{
			CaptchaPayload captchaPayload = new CaptchaPayload();
			bool easterEgg = false;

			try
			{
				if (size < 0)
				{
					return await Task.FromResult(captchaPayload).ConfigureAwait(true);
				}

				var code = new StringBuilder();
				using (var rngCryptoServiceProvider = new RNGCryptoServiceProvider())
				{
					int randomValueInt;
					var randomBytes = new byte[6];
					rngCryptoServiceProvider.GetBytes(randomBytes);
					// Math.Abs throws OverflowException when the bytes give int.MinValue, and the
					// catch below then returns null.
					randomValueInt = Math.Abs(BitConverter.ToInt32(randomBytes, 0));

					// About one draw in fifty replaces the code with a whole entry from
					// CaptchaEasterEggs, ignoring size and the alphabet. This check comes first,
					// so even a null alphabet succeeds on that path.
					if (randomValueInt % 50 == 0)
					{
						rngCryptoServiceProvider.GetBytes(randomBytes);
						randomValueInt = Math.Abs(BitConverter.ToInt32(randomBytes, 0)) % SupportConstants.CaptchaEasterEggs.Count;
						code.Append(SupportConstants.CaptchaEasterEggs[randomValueInt]);
						easterEgg = true;
					}
					else if (alphabetPayload != null && !string.IsNullOrEmpty(alphabetPayload.Alphabet))
					{
						for (var childIndex = 0; childIndex < size; childIndex++)
						{
							rngCryptoServiceProvider.GetBytes(randomBytes);
							// Each character is drawn independently, and the modulo keeps the
							// index inside the alphabet; for example, a value of 53 with a
							// 26-letter alphabet picks index 1.
							randomValueInt = Math.Abs(BitConverter.ToInt32(randomBytes, 0)) % alphabetPayload.Alphabet.Length;
							code.Append(alphabetPayload.Alphabet[randomValueInt]);
						}
					}
					else
					{
						// A null or empty alphabet lands in the catch, is logged and makes the
						// method return null.
						throw new ArgumentNullException(nameof(alphabetPayload));
					}
				}

				var generateResults = false;
				captchaPayload.Code = code.ToString();
				// Width 275 and height 50 set the bitmap size, and easterEgg switches the image to
				// dark red on black.
				generateResults = await GenerateCaptcha(code.ToString(), 275, 50, easterEgg).ConfigureAwait(true);

				if (!generateResults)
				{
					throw new Exception("Could not generate captcha image.");
				}
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<Captcha>($"Captcha. Exception:{ex.Message}{ex.InnerException}", LogLevel.ERROR);
				return null;
			}

			return await Task.FromResult(captchaPayload).ConfigureAwait(true);
		}

		public static async Task<CaptchaReturnPayload> SpeakCaptchaAsync(CaptchaPayload payload)
		{
			CaptchaReturnPayload captchaReturnPayload = new CaptchaReturnPayload();

			if (payload == null)
			{
				captchaReturnPayload.Status = false;
				LoggingServices.Instance.WriteLine<Captcha>($"SpeakCaptchaAsync. Payload is null", LogLevel.ERROR);
				return captchaReturnPayload;
			}

			try
			{
				var streamReader = new StreamReader();
				// Blocks on the synthesis. GetVoiceStreamFromKey returns null instead of throwing,
				// and the else branch turns that into a logged error.
				var voiceAsBytes = streamReader.GetVoiceStreamFromKey(payload.Code).GetAwaiter().GetResult();

				if (voiceAsBytes != null)
				{
					using (var newStream = new MemoryStream(voiceAsBytes))
					{
						using (System.Media.SoundPlayer soundPlayer = new System.Media.SoundPlayer(newStream))
						{
							// Loaded before the stream is disposed (Mono's Play reads it later, on another thread).
							soundPlayer.Load();
							soundPlayer.Play();
							// True means playback was started, because SoundPlayer.Play does not
							// wait for the sound to finish.
							captchaReturnPayload.Status = true;
						}
					}
				}
				else
				{
					throw new Exception("Could not play audio.");
				}
			}
			catch (Exception ex)
			{
				// On any failure Status is not set to true and no exception reaches the caller.
				LoggingServices.Instance.WriteLine<Captcha>($"SpeakCaptchaAsync. Exception:{ex.Message}{ex.InnerException}", LogLevel.ERROR);
			}

			return await Task.FromResult(captchaReturnPayload);
		}

		private static async Task<bool> GenerateCaptcha(string key, int width, int height, bool easterEgg)
		{
			var emSizeMin = 15;
			var emSizeMax = 25;

			// A null key gives a blank background image rather than an exception.
			key = key ?? string.Empty;

			Font charFont = null;
			try
			{
				using (Pen penBackground = new Pen(Color.White))
				using (Pen penEasterEgg = new Pen(Color.Black))
				using (SolidBrush brushBlack = new SolidBrush(Color.Black))
				using (SolidBrush brushWhite = new SolidBrush(Color.White))
				using (SolidBrush brush1 = new SolidBrush(Color.Gray))
				using (SolidBrush brush2 = new SolidBrush(Color.DimGray))
				using (SolidBrush brush3 = new SolidBrush(Color.DarkGray))
				using (SolidBrush brushEasterEgg = new SolidBrush(Color.DarkRed))
				using (var b = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
				{
					using (var g = Graphics.FromImage(b))
					{
						using (var matrix = new Matrix())
						{
							Random _random = new Random();

							var rect = new Rectangle(0, 0, width, height);

							// Splits the width into key.Length + 1 slots and centers the text: for
							// a 6-character key, slot = 275 / 7 = 39, and the first character
							// starts at (275 - 6 * 39) / 2 = 20.
							int charWidthPadding = (width / (key.Length + 1));
							int charPadding = (width - (key.Length * charWidthPadding)) / 2;

							if (easterEgg)
							{
								g.DrawRectangle(penEasterEgg, rect);
								g.FillRectangle(brushBlack, rect);
							}
							else
							{
								g.DrawRectangle(penBackground, rect);
								g.FillRectangle(brushWhite, rect);
							}

							for (int i = 0; i < key.Length; i++)
							{
								SolidBrush brushSegment = null;
								charFont?.Dispose();
								if (easterEgg)
								{
									brushSegment = brushEasterEgg;
									// The upper bound of Next is exclusive, so font sizes range
									// from 15 to 24.
									charFont = new Font("Times", _random.Next(emSizeMin, emSizeMax));
								}
								else
								{
									switch (_random.Next(4))
									{
										case 0: brushSegment = brushBlack; break;
										case 1: brushSegment = brush1; break;
										case 2: brushSegment = brush2; break;
										case 3: brushSegment = brush3; break;
										default: brushSegment = brushWhite; break;
									}

									switch (_random.Next(3))
									{
										case 0:
											// A new Font is made for every character; the previous
											// one is disposed first and the last one in finally.
											charFont = new Font("Georgia", _random.Next(emSizeMin, emSizeMax));
											break;
										case 1:
											charFont = new Font("Arial", _random.Next(emSizeMin, emSizeMax));
											break;
										default:
											charFont = new Font("Times", _random.Next(emSizeMin, emSizeMax));
											break;
									}
								}

								// One shear is picked per character: either an X shear from -1 up
								// to 1, or a small Y shear below 0.125.
								if (_random.Next(2) == 0)
								{
									// Shear on X axis
									matrix.Shear((((float)_random.NextDouble()) * 2.0f) - 1.0f, 0.0f);
								}
								else
								{
									// Shear on Y axis
									matrix.Shear(0.0f, ((float)_random.NextDouble()) / 8.0f);
								}

								g.MultiplyTransform(matrix);

								g.DrawString(String.Empty + key[i].ToString(), charFont, brushSegment, new PointF(charPadding, 0));
								// Multiplying by the inverse undoes the shear on the Graphics, and
								// Reset clears the matrix so each character gets only its own
								// shear.
								matrix.Invert();
								g.MultiplyTransform(matrix);
								charPadding += charWidthPadding;
								matrix.Reset();
							}

							// The file is replaced on every call, so only the latest captcha image
							// is kept.
							string localFolder = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "Staging");
							string captchaFile = Path.Combine(localFolder, "captcha.bmp");
							if (!Directory.Exists(localFolder))
							{
								Directory.CreateDirectory(localFolder);
							}
							try
							{
								g.Flush();
								if (File.Exists(captchaFile))
								{
									File.Delete(captchaFile);
								}

								b.Save(captchaFile);
							}
							catch (Exception)
							{
								// Any IO failure here is rethrown with a fixed message, logged
								// with its stack trace by the outer catch and returned as false.
								throw new Exception("Could not delete/save captcha file");
							}
						}
					}
				}

				return await Task.FromResult(true);
			}
			catch (Exception ex)
			{
				LoggingServices.Instance.WriteLine<Captcha>($"Captcha -- Generate Captcha. Exception:{ex.Message}{ex.InnerException}{Environment.NewLine}{ex.StackTrace}", LogLevel.ERROR);
				return false;
			}
			finally
			{
				if (charFont != null)
				{
					charFont.Dispose();
				}
			}
		}
	}
}
