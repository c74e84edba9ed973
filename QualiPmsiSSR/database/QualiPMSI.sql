-- Tables de référence attachées à chaque base de travail sous le nom QualiPMSI
-- (database/QualiPMSI.db, construite par le build à partir de ce fichier avec sqlite3).
-- ÉCHANTILLON : quelques codes seulement, libellés des actes et des GMT abrégés, tarifs
-- d'exemple. Un établissement charge les tables complètes de l'ATIH dans les mêmes colonnes.
create table GMT_DAF (Code integer primary key, Libelle text not null, GME text not null, DZF integer not null, FZF integer not null, TZB real not null, SZB real not null, TZF real not null, SZH real not null);
create table GMT_OQN (Code integer primary key, Libelle text not null, GME text not null, DZF integer not null, FZF integer not null, TZB real not null, SZB real not null, TZF real not null, SZH real not null);
create table CIM10 (Code text primary key, Libelle text not null, CMA integer not null default 0);
create table CSARR (Code text primary key, Libelle text not null);
create table CCAM (Code text primary key, Libelle text not null);
create table CodeRetour (Code integer primary key, Libelle text not null);

insert into GMT_DAF values (101, 'Affections du système nerveux, niveau 1', '0101A1', 10, 40, 1500, 140, 5600, 130);
insert into GMT_DAF values (102, 'Affections du système nerveux, niveau 2', '0101A2', 12, 50, 1900, 160, 7800, 150);
insert into GMT_DAF values (801, 'Affections de l''appareil locomoteur, niveau 1', '0801A1', 8, 30, 1100, 130, 3900, 120);
insert into GMT_DAF values (802, 'Affections de l''appareil locomoteur, niveau 2', '0801A2', 10, 35, 1300, 140, 4900, 130);
insert into GMT_DAF values (800, 'Affections de l''appareil locomoteur, zéro jour', '0801A0', 0, 0, 0, 0, 250, 0);
insert into GMT_OQN values (101, 'Affections du système nerveux, niveau 1', '0101A1', 10, 40, 1300, 120, 4900, 110);
insert into GMT_OQN values (102, 'Affections du système nerveux, niveau 2', '0101A2', 12, 50, 1700, 140, 6800, 130);
insert into GMT_OQN values (801, 'Affections de l''appareil locomoteur, niveau 1', '0801A1', 8, 30, 950, 110, 3400, 100);
insert into GMT_OQN values (802, 'Affections de l''appareil locomoteur, niveau 2', '0801A2', 10, 35, 1150, 120, 4300, 110);
insert into GMT_OQN values (800, 'Affections de l''appareil locomoteur, zéro jour', '0801A0', 0, 0, 0, 0, 210, 0);

insert into CIM10 values ('I10', 'Hypertension essentielle (primitive)', 0);
insert into CIM10 values ('I500', 'Insuffisance cardiaque congestive', 1);
insert into CIM10 values ('I639', 'Infarctus cérébral, sans précision', 1);
insert into CIM10 values ('I694', 'Séquelles d''accident vasculaire cérébral, non précisé comme étant hémorragique ou par infarctus', 0);
insert into CIM10 values ('E119', 'Diabète sucré de type 2, sans complication', 0);
insert into CIM10 values ('F03', 'Démence, sans précision', 1);
insert into CIM10 values ('G20', 'Maladie de Parkinson', 1);
insert into CIM10 values ('J449', 'Maladie pulmonaire obstructive chronique, sans précision', 1);
insert into CIM10 values ('M170', 'Gonarthrose primaire bilatérale', 0);
insert into CIM10 values ('R262', 'Difficulté à la marche, non classée ailleurs', 0);
insert into CIM10 values ('S7200', 'Fracture fermée du col du fémur', 0);
insert into CIM10 values ('Z501', 'Autres thérapies physiques', 0);
insert into CIM10 values ('Z966', 'Présence d''implants articulaires orthopédiques', 0);

insert into CSARR values ('ALQ+110', 'Évaluation (échantillon)');
insert into CSARR values ('ANQ+012', 'Évaluation (échantillon)');
insert into CSARR values ('NKR+006', 'Rééducation (échantillon)');
insert into CSARR values ('PEM+040', 'Séance avec appareillage (échantillon)');
insert into CSARR values ('ZZR+018', 'Séance (échantillon)');

insert into CCAM values ('NEKA020', 'Remplacement de l''articulation coxofémorale par prothèse totale (échantillon)');
insert into CCAM values ('ZBQK002', 'Radiographie du thorax (échantillon)');

insert into CodeRetour values (1, 'RHS non groupable (échantillon)');
insert into CodeRetour values (2, 'Diagnostic incompatible (échantillon)');
